/*
 * Operator groups, with bitwise AND and bitwise OR listed apart from the general bitwise family.
 */
namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
	public enum OperatorFamily
	{
		None,
		Addition,
		Multiplication,
		BooleanAnd,
		BooleanOr,
		Comparison,
		Modulo,
		Bitwise,
		BitwiseAnd,
		BitwiseOr
	}
}
