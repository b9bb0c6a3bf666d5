using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags namespace declarations that declare nothing.
    /// </summary>
    public class RedundantEmptyNamespaceDeclarationSearcher : BaseNamespaceCodeIssueSearcher
    {
        /// <summary>
        /// A namespace that holds nothing but comments declares nothing.
        /// </summary>
        protected override bool NamespaceHasIssue(INamespaceElement nsp)
        {
            foreach (IElement child in nsp.Children)
                if (!(child is Comment))
                    return false;
            return true;
        }
        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.DeadCode; }
        }

        protected override string IssueMessage
        {
            get { return "Empty namespace declaration"; }
        }
    }
}
