/*
 * Drops the parentheses around a relational comparison that is a direct operand of &, &&, | or ||.
 * Example: (a > b) && c becomes a > b && c. IsAvailable checks the node, its parent's operator and
 * its content. Xor and any other logical operator are rejected.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RemoveParensFromRelationRule : SimplificationRule
	{
		#region SimplificationRule Members

		protected override Expression ApplyRule(Expression expression)
		{
			var parensExpression = (ParenthesizedExpression)expression;

			return parensExpression.Expression;
		}

		private bool CheckLogicalOperator(LogicalOperator op)
		{
			switch (op)
			{
				case LogicalOperator.LogicalAnd:
				case LogicalOperator.LogicalOr:
				case LogicalOperator.ShortCircuitLogicalAnd:
				case LogicalOperator.ShortCircuitLogicalOr:
					{
						return true;
					}
			}
			return false;
		}
		public override bool IsAvailable(Expression expression)
		{
			var parensExpression = expression as ParenthesizedExpression;

			if (parensExpression == null)
				return false;

			var parent = parensExpression.Parent as LogicalOperation;

			if (parent == null)
				return false;

			if (!CheckLogicalOperator(parent.LogicalOperator))
				return false;

			if (!(parensExpression.Expression is RelationalOperation))
				return false;

			return true;
		}
		#endregion
	}
}
