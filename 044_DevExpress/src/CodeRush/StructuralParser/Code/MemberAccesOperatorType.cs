namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The operator between a qualifier and a member name: . (Dot), -&gt; (Pointer, also named
	/// Arrow), :: (DoubleColon), or a leading dot inside a Visual Basic With block
	/// (UnboundDotSeparated). Default leaves the choice to the language.
	/// </summary>
	public enum MemberAccesOperatorType
	{
		Default,
		Dot,
		Pointer,
		DoubleColon,
		UnboundDotSeparated,

		Arrow = Pointer,
		Colons = DoubleColon,
		/// <summary>The plain member access (a.b), as decompose parameters names it: Dot.</summary>
		Access = Dot,
	}
}
