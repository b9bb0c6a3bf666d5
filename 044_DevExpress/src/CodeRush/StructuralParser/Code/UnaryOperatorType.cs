namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The operator of a unary operator expression; several names of the parts stand for one operator.</summary>
	public enum UnaryOperatorType : byte
	{
		None,
		UnaryPlus,
		UnaryNegation,
		LogicalInversion,
		BitwiseNot,
		Increment,
		Decrement,
		Dereference,
		AddressOf,

		Plus = UnaryPlus,
		Minus = UnaryNegation,
		Negate = UnaryNegation,
		Not = LogicalInversion,
		BitNot = BitwiseNot,
		PostIncrement = Increment,
		PostDecrement = Decrement,
		Pointer = Dereference,
		Star = Dereference,
		Reference = AddressOf,
	}
}
