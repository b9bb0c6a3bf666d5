/*
 * Suggests a ternary expression for each if statement for which the content service reports the
 * "Ternary expression can be used" provider as available. GetIssueElements collects these
 * statements, and CheckCodeIssues adds a hint for each unsuppressed one, with a short issue range
 * and a wider highlight.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_CodeIssueUI;

namespace CR_CodeIssueUI
{
    public class TernaryExpressionCanBeUsedSearcher : BaseCodeIssueSearcher
    {
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;
            IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IIfStatement)));
            foreach (IElement element in elements)
            {
                IIfStatement ifStatement = element as IIfStatement;
                if (ifStatement != null && ParserServices.ContentService.IsAvailable("Ternary expression can be used", ifStatement, false))
                    result.Add(ifStatement);
            }
            return result;
        }
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection issueElements = GetIssueElements(ea.Scope);

            // Every element here is an IIfStatement, because GetIssueElements adds nothing else;
            // statements without a condition get no hint.
            foreach (IIfStatement element in issueElements)
            {
                IExpression condition = element.Condition;
                if (condition != null)
                {
                    SourceRange highlightRange;
                    SourceRange issueRange = GetIssueRange(element, condition, out highlightRange);
                    if (!ea.IsSuppressed(element))
                        ea.AddHint(issueRange, highlightRange, "Ternary expression can be used", null);
                }
            }
        }
        /// <summary>
        /// The issue range covers two characters from the start of the statement's first name
        /// range, and the highlight runs from there to one past the end of the condition's first
        /// name range. For example, a start at 4:8 and a condition ending at 4:20 give an issue
        /// range of 4:8–4:10 and a highlight of 4:8–4:21.
        /// </summary>
        private SourceRange GetIssueRange(IIfStatement element, IExpression condition, out SourceRange highlightRange)
        {
            SourcePoint elementStart = (SourcePoint)element.FirstNameRange.Start;
            SourcePoint elementEnd = new SourcePoint(elementStart.Line, elementStart.Offset + 2);
            SourceRange result = new SourceRange(elementStart, elementEnd);
            SourcePoint highlightEnd = new SourcePoint(condition.FirstNameRange.End.Line, condition.FirstNameRange.End.Offset + 1);
            highlightRange = new SourceRange(elementStart, highlightEnd);
            return result;
        }
    }
}
