/*
 * Adds a hint for each relational comparison in the scope for which the content service reports
 * the "String.Compare can be used" provider as available. GetIssueElements gathers the matches,
 * and CheckCodeIssues marks each one's first name range unless it is suppressed.
 */
using System.Collections.Generic;
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_CodeIssueUI;

namespace CR_CodeIssueUI
{
    public class StringCompareCanBeUsedSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// A null scope yields an empty collection, so CheckCodeIssues then adds no hints.
        /// </summary>
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;
            IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IRelationalOperationExpression)));
            foreach (IElement element in elements)
            {
                IRelationalOperationExpression relop = element as IRelationalOperationExpression;
                if (relop != null)
                {
                    if (ParserServices.ContentService.IsAvailable("String.Compare can be used", relop, false))
                    {
                        result.Add(relop);
                    }
                }
            }
            return result;
        }
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection issueElements = GetIssueElements(ea.Scope);
            foreach (IElement element in issueElements)
            {
                if (!ea.IsSuppressed(element))
                    ea.AddHint((SourceRange)element.FirstNameRange, "String.Compare can be used");
            }
        }
    }
}
