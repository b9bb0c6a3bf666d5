/*
 * Drops the equality from a | or || chain when an ordering comparison over the same operands is
 * present: x == y || x >= y becomes x >= y.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RemoveExtraEqualityInOrOperationRule : LogicAndRelationsOperationRule
	{
		/// <summary>
		/// Returns the partner of the equality; null when neither term is one, which leaves the
		/// pair unmerged.
		/// </summary>
		protected override Expression ApplyRule(Expression first, Expression second)
		{
			var rightRight = (RelationalOperation)first;
			var rightLeft = (RelationalOperation)second;
			Expression result = null;

			if (rightRight.RelationalOperator == RelationalOperator.IsEqualTo)
				result = rightLeft;
			else
				if (rightLeft.RelationalOperator == RelationalOperator.IsEqualTo)
					result = rightRight;

			return result;
		}

		protected override bool CheckLogicalOperation(LogicalOperation operation)
		{
			if (operation == null)
				return false;

			var logicalOp = operation.LogicalOperator;

			if (logicalOp == LogicalOperator.LogicalOr || logicalOp == LogicalOperator.ShortCircuitLogicalOr)
				return true;

			return false;
		}
	}
}
