/*
 * Drops the ordering comparison from an & or && chain when an equality over the same operands is
 * present: x == y && x >= y becomes x == y.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RemoveExtraComparisonInLogicalAndRule : LogicAndRelationsOperationRule
	{
		/// <summary>
		/// Returns whichever term is the equality; null when neither is, which leaves the pair
		/// unmerged.
		/// </summary>
		protected override Expression ApplyRule(Expression first, Expression second)
		{
			Expression result = null;

			var leftRelation = (RelationalOperation)first;
			var rightRelation = (RelationalOperation)second;

			if (leftRelation.RelationalOperator == RelationalOperator.IsEqualTo)
				result = leftRelation;
			else
				if (rightRelation.RelationalOperator == RelationalOperator.IsEqualTo)
					result = rightRelation;

			return result;
		}

		protected override bool CheckLogicalOperation(LogicalOperation operation)
		{
			if (operation == null)
				return false;

			var logicalOp = operation.LogicalOperator;

			if (logicalOp == LogicalOperator.LogicalAnd || logicalOp == LogicalOperator.ShortCircuitLogicalAnd)
				return true;

			return false;
		}
	}
}
