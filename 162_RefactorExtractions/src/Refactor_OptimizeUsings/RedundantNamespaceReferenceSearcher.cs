/*
 * Reports each namespace reference that NamespaceReferencesHelper finds unused in the checked
 * scope as dead code, marking the reference's first name range with a fixed message. The Options
 * assigned to the searcher are passed straight through to that helper.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_OptimizeUsings
{
    public class RedundantNamespaceReferenceSearcher : BaseCodeIssueSearcher
    {
        private OptimizeReferencesOptions _Options;
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IEnumerable<IElement> aUnused = NamespaceReferencesHelper.GetUnusedReferences(ea.ResolveScope(), ea.Scope as ISourceFile, Options);

            // A null result means no issue is reported for this scope.
            if (aUnused == null)
                return;

            foreach (IElement anElement in aUnused)
                ea.AddDeadCode(anElement.FirstNameRange, IssueMessage);
        }

        private string IssueMessage
        {
            get { return "Redundant namespace reference"; }
        }

        public OptimizeReferencesOptions Options
        {
            get { return _Options; }
            set { _Options = value; }
        }
    }
}
