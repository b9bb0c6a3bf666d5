/*
 * Simplifies a logical operation whose sides are identical or are both boolean literals. Identical
 * sides collapse to the left side, or to false for xor. When both sides are literals, the
 * subclass's Evaluate supplies the result. ApplyRule casts without checking, so IsAvailable must
 * accept the node first.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public abstract class LogicalOperationRuleBase : SimplificationRule
	{

		protected abstract bool Evaluate(bool left, bool right);

		/// <summary>
		/// Example: x &amp;&amp; x gives x, and x ^ x gives false.
		/// </summary>
		protected override Expression ApplyRule(Expression expression)
		{
			var operation = (LogicalOperation)expression;

			if (ExpressionUtils.LeftSideIsIdenticalToRightSide(operation))
			{
				if (operation.LogicalOperator == LogicalOperator.LogicalXor)
					return ExpressionUtils.PrimitiveExpression(false);

				return operation.LeftSide;
			}

			bool left = ExpressionUtils.GetLeftBooleanValue(operation);
			bool right = ExpressionUtils.GetRightBooleanValue(operation);

			return ExpressionUtils.PrimitiveExpression(Evaluate(left, right));
		}

		public override bool IsAvailable(Expression expression)
		{
			var operation = expression as LogicalOperation;
			if (operation == null)
				return false;

			if (ExpressionUtils.LeftSideIsIdenticalToRightSide(operation))
				return true;

			if (!ExpressionUtils.HasBooleanLiteralAtLeftSide(operation))
				return false;

			if (!ExpressionUtils.HasBooleanLiteralAtRightSide(operation))
				return false;

			return true;
		}
	}
}
