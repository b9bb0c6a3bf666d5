namespace DevExpress.CodeRush.Metadata {
	/// <summary>The unary operators an operator method stands for (Addition and Subtraction are unary plus and minus).</summary>
	public enum UnaryOperatorKind {
		None,
		Addition,
		Subtraction,
		Not,
		True,
		False
	}
}
