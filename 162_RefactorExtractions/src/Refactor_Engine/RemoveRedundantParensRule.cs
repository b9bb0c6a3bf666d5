/*
 * Replaces an expression with its parenthesized content when RedundantParensCheck reports it
 * removable. ApplyRule casts to ParenthesizedExpression, so it must only run on expressions of
 * that type.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RemoveRedundantParensRule : SimplificationRule
	{
		#region SimplificationRule Members

		protected override Expression ApplyRule(Expression expression)
		{
			var parensExpression = (ParenthesizedExpression)expression;

			return parensExpression.Expression;
		}

		public override bool IsAvailable(Expression expression)
		{
			var parensCheck = new DevExpress.CodeRush.StructuralParser.CodeAnalysis.RedundantParensCheck();
			return parensCheck.IsAvailable(expression);
		}
		#endregion
	}
}
