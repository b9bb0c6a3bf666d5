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
		GreaterThanOrEqual
	}
}
