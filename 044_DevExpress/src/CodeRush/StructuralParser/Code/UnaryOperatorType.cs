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
		/// <summary>The C++ reference operator, written "*" like a dereference.</summary>
		Reference,

		Plus = UnaryPlus,
		Minus = UnaryNegation,
		Negate = UnaryNegation,
		Not = LogicalInversion,
		BitNot = BitwiseNot,
		PostIncrement = Increment,
		PostDecrement = Decrement,
		Pointer = AddressOf,
		Star = Dereference,
	}
}
