namespace DevExpress.CodeRush.Metadata {
	/// <summary>The binary operators an operator method or an IL instruction stands for.</summary>
	public enum BinaryOperatorKind {
		None,
		Add,
		Subtract,
		Multiply,
		Divide,
		Modulo,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		LeftShift,
		RightShift,
		Equal,
		NotEqual,
		LessThan,
		LessThanOrEqual,
		GreaterThan,
		GreaterThanOrEqual,
		// The operator methods' names for the same operators (op_Subtraction, op_Division, ...).
		Subtraction = Subtract,
		Division = Divide,
		Modulus = Modulo,
		Equality = Equal,
		Inequality = NotEqual,
		/// <summary>No binary operator: a unary one, or none.</summary>
		Is = None
	}
}
