/*
 * Runs one shared loop for many searchers. CheckCodeIssues walks the elements of a source file
 * chosen by Filter. It reports each element that passes CheckLocation and HasIssueForElement and
 * is not suppressed, using IssueType, the range from HasIssueForElement and IssueMessage.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseElementIterationSearcher : BaseCodeIssueSearcher
    {
        public abstract bool HasIssueForElement(IElement element, out SourceRange issueRange);
        public abstract IElementFilter Filter { get; }

        public abstract string IssueMessage { get; }
        public abstract CodeIssueType IssueType { get; }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            // Only a source-file scope is searched, and any other scope returns without reporting.
            var scope = ea.Scope as ISourceFile;
            if (scope == null)
                return;

            foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, Filter))
            {
                SourceRange issueRange;
                // Because of the && order, HasIssueForElement runs only for non-null elements that
                // pass CheckLocation, so issueRange is always assigned before it is used.
                if (element != null && CheckLocation(element) && HasIssueForElement(element, out issueRange))
                    if (!ea.IsSuppressed(element))
                        ea.AddIssue(IssueType, issueRange, IssueMessage);
            }
        }

        /// <summary>
        /// Accepts every element by default, and subclasses override it to narrow where issues are
        /// sought.
        /// </summary>
        public virtual bool CheckLocation(IElement element)
        {
            return true;
        }

    }
}
