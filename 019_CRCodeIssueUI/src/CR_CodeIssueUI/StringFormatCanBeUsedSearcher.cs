/*
 * Adds a hint for binary operator expressions for which the content service reports the
 * "String.Format can be used" provider as available, one per operator chain. GetIssueElements
 * collects the qualifying outermost operators, and CheckCodeIssues highlights each one that is not
 * suppressed.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class StringFormatCanBeUsedSearcher : BaseCodeIssueSearcher
    {
        private IElementCollection GetIssueElements(IElement scope)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;
            ElementTypeFilter filter = new ElementTypeFilter(typeof(IBinaryOperatorExpression));
            foreach (var element in SourceModelUtils.GetElementEnumerator(scope, filter))
            {
                IBinaryOperatorExpression op = element as IBinaryOperatorExpression;
                if (op != null)
                {
                    IElement parent = op.Parent;
                    // An operator nested inside another binary operator is skipped, so a + b + c
                    // is tested only at its outermost operator; an operator whose parent is an
                    // assignment is still tested.
                    if (parent is IBinaryOperatorExpression && !(parent is IAssignmentExpression))
                        continue;
                    if (ParserServices.ContentService.IsAvailable("String.Format can be used", op, false))
                        result.Add(op);
                }
            }
            return result;
        }
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElementCollection issueElements = GetIssueElements(ea.Scope);
            foreach (IElement element in issueElements)
            {
                // LanguageElement instances are highlighted over FirstRange, and other elements
                // over FirstNameRange.
                if (!ea.IsSuppressed(element))
                    if (!(element is LanguageElement))
                        ea.AddHint((SourceRange)element.FirstNameRange, "String.Format can be used");
                    else
                        ea.AddHint((SourceRange)element.FirstRange, "String.Format can be used");
            }
        }
    }
}
