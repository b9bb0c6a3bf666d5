/*
 * Strips one layer of parentheses from a parenthesized expression that the DevExpress
 * RedundantParensCheck reports as removable, and returns the inner expression.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RemoveOuterParensRule : SimplificationRule
	{
		#region SimplificationRule Members

		/// <summary>
		/// The cast relies on IsAvailable having accepted a ParenthesizedExpression.
		/// </summary>
		protected override Expression ApplyRule(Expression expression)
		{
			var parensExpression = (ParenthesizedExpression)expression;

			return parensExpression.Expression;
		}

		public override bool IsAvailable(Expression expression)
		{
			var parensExpression = expression as ParenthesizedExpression;
			
			if (parensExpression == null)
				return false;

			var parensCheck = new DevExpress.CodeRush.StructuralParser.CodeAnalysis.RedundantParensCheck();
			return parensCheck.IsAvailable(parensExpression);
		}
		#endregion
	}
}
