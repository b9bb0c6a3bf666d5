using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Expression
	{
		[NonSerialized]
		bool? _TestValue;

		/// <summary>Gives the expression a value of its own for an evaluation (the expression simplifier's truth table).</summary>
		public void SetTestValue(bool value)
		{
			_TestValue = value;
		}
		public void ClearTestValue()
		{
			_TestValue = null;
		}
		/// <summary>
		/// The boolean value of the expression: its test value where one is set, else that of its
		/// parts (parentheses, a logical negation, a logical operation) or a true or false literal;
		/// false for anything else.
		/// </summary>
		public bool EvaluateAsBool()
		{
			if (_TestValue.HasValue)
				return _TestValue.Value;
			ParenthesizedExpression parenthesized = this as ParenthesizedExpression;
			if (parenthesized != null)
				return parenthesized.Expression != null && parenthesized.Expression.EvaluateAsBool();
			LogicalInversion inversion = this as LogicalInversion;
			if (inversion != null)
				return inversion.Expression != null && !inversion.Expression.EvaluateAsBool();
			LogicalOperation operation = this as LogicalOperation;
			if (operation != null && operation.LeftSide != null && operation.RightSide != null)
			{
				LogicalOperator op = operation.LogicalOperator;
				if (op == LogicalOperator.None)
					op = LogicalOperation.GetLogicalOperatorType(operation.BinaryOperator);
				bool left = operation.LeftSide.EvaluateAsBool();
				bool right = operation.RightSide.EvaluateAsBool();
				switch (op)
				{
					case LogicalOperator.And:
					case LogicalOperator.ShortCircuitAnd:
						return left && right;
					case LogicalOperator.Or:
					case LogicalOperator.ShortCircuitOr:
						return left || right;
					case LogicalOperator.ExclusiveOr:
						return left ^ right;
				}
				return false;
			}
			return TestValueAsBool ?? false;
		}
		/// <summary>
		/// The expression's parts now belong to the expression that replaced it: it lets go of its
		/// node lists, leaving the parts where they stand now.
		/// </summary>
		public void OwnedReferencesTransfered()
		{
			if (NodeCount > 0)
				Nodes.Clear();
			if (DetailNodeCount > 0)
				DetailNodes.Clear();
		}
	}

	public partial class RelationalOperation
	{
		/// <summary>The opposite comparison (&lt; gives &gt;=); None where there is none.</summary>
		public static RelationalOperator InvertRelationalOperator(RelationalOperator op)
		{
			return NormalizationUtils.GetOppositeOperator(op);
		}
	}
}
