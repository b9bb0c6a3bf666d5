using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_UseStringFormat
{
	public partial class UseStringFormat
	{
		/// <summary>
		/// Whether the concatenation that holds the active element (or the part of it selected) is one this
		/// refactoring turns into a format call: joined by + or &amp;, the selection (where there is one) on it
		/// with nothing but white space around, whole operands selected, at least two of them, not only literals
		/// and constants, and a string result (a string operand, or a string target it is assigned, declared or
		/// returned to).
		/// </summary>
		private bool IsValidSelectedBinaryExpression(SourceRange selectionRange, LanguageElement active)
		{
			BinaryOperatorExpression binaryExpression = GetTopBinaryExpression(active);
			if (binaryExpression == null || !IsValidBinaryOperator(binaryExpression))
				return false;
			if (!selectionRange.IsEmpty && !selectionRange.IsPoint && !IsValidSelection(selectionRange, binaryExpression))
				return false;
			ArrayList elements = new ArrayList();
			GetElementsFromBinaryExpression(elements, binaryExpression);
			bool badSelection = false;
			LanguageElementCollection selected = GetExactlySelectedElements(selectionRange, elements, binaryExpression, ref badSelection);
			if (badSelection || selected == null || selected.Count < 2)
				return false;
			// The operands are checked first: they tell whether one of them is a string, which the
			// target's check falls back to.
			if (!AreValidExpressionElements(selected))
				return false;
			return IsValidAssignmentReferenceType(active);
		}
	}
}
