/*
 * Collects the conditional expressions in the scope that the content service accepts for the
 * null-coalescing check. It reports each unsuppressed one as a hint placed on its condition's
 * first name range. A null scope returns an empty list, so no hints are added.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class NullCoalescingOperationCanBeUsedSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IConditionalExpression))).GetEnumerator();
			while (enumerator.MoveNext()) {
				IConditionalExpression conditionalExpression = enumerator.Current as IConditionalExpression;
				if (conditionalExpression != null && ParserServices.ContentService.IsAvailable("Null coalescing operation can be used", conditionalExpression, false)) {
					list.Add(conditionalExpression);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach (IConditionalExpression element in GetIssueElements(ea.Scope)) {
				IExpression condition = element.Condition;
				// Expressions without a condition are skipped, because the hint range is taken
				// from the condition.
				if (condition != null && !ea.IsSuppressed(element))
					ea.AddHint(condition.FirstNameRange, "Null coalescing operation can be used");
			}
		}
	}
}
