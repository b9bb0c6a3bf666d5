/*
 * Flags try statements that are not immediately followed by a catch or finally. It supplies the
 * filter, element check, issue test and message through the BaseEnumerableCodeIssueSearcher
 * overrides.
 */
using System;
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class TryStatementWithoutCatchOrFinallySearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(LanguageElementType.TryStatement);
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            return element is ITryStatement;
        }

        /// <summary>
        /// Catch and finally blocks appear as siblings of the try among the parent's CodeChildren,
        /// so only the next child is examined. A try that is the last child is reported; one with
        /// no parent, or one missing from the list, is not.
        /// </summary>
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            IElement parent = element.Parent;
            if (parent == null)
                return false;
            IElementCollection children = parent.CodeChildren;
            int index = children.IndexOf(element);
            if (index < 0)
                return false;
            if (children.Count <= index + 1)
                return true;
            IElement next = children[index + 1];
            return !(next is ICatchStatement) && !(next is IFinallyStatement);
        }

        protected override string IssueMessage
        {
            get { return "Try statement without catch or finally"; }
        }
    }
}
