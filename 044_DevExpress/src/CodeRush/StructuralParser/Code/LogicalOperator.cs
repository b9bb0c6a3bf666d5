namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The operator of a logical operation. And and Or evaluate both sides; ShortCircuitAnd and
	/// ShortCircuitOr stop when the left side decides. Several names of the parts stand for one operator.
	/// </summary>
	public enum LogicalOperator : byte
	{
		None,
		And,
		Or,
		ExclusiveOr,
		ShortCircuitAnd,
		ShortCircuitOr,

		Unknown = None,
		Undefined = None,
		BitwiseAnd = And,
		LogicalAnd = And,
		BitwiseOr = Or,
		InclusiveOr = Or,
		LogicalOr = Or,
		BitwiseXor = ExclusiveOr,
		LogicalXor = ExclusiveOr,
		LogicalExclusiveOr = ExclusiveOr,
		ShortCircuitLogicalAnd = ShortCircuitAnd,
		ShortCircutAnd = ShortCircuitAnd,
		BooleanAnd = ShortCircuitAnd,
		ConditionalAnd = ShortCircuitAnd,
		AndAlso = ShortCircuitAnd,
		ShortCircuitLogicalOr = ShortCircuitOr,
		BooleanOr = ShortCircuitOr,
		ConditionalOr = ShortCircuitOr,
		OrElse = ShortCircuitOr,
	}
}
