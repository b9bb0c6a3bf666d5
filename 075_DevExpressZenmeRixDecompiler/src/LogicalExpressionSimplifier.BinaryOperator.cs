using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
	partial class LogicalExpressionSimplifier {
		/// <summary>
		/// Splits a binary operation, seen through its parentheses, into its operator and operands;
		/// anything else gives Unknown and no operands.
		/// </summary>
		internal void PrepareBinaryOperator(Expression expression, out BinaryOperatorType opType,
			out Expression left, out Expression right, out bool wrappedInParentheses) {
			Expression inner = OptimizeHelper.ExtractFromParens(expression) as Expression;
			wrappedInParentheses = inner != null && inner != expression;
			BinaryOperatorExpression binary = inner as BinaryOperatorExpression;
			if(binary == null) {
				opType = BinaryOperatorType.Unknown;
				left = right = null;
				return;
			}
			opType = binary.BinaryOperator;
			left = binary.LeftSide;
			right = binary.RightSide;
		}
	}
}
