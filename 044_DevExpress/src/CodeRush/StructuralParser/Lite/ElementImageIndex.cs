namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Indexes into the element image list for the lite elements that name their image instead
	/// of writing its number (the other lite elements return the number directly).
	/// </summary>
	public enum ElementImageIndex
	{
		/// <summary>No image.</summary>
		UNDEFINED = -1,
		AssignmentExpression = 1,
		IntellisenseEnumerationMemberMethod = 29,
		PrimitiveExpression = 97,
		TypeReferenceExpression = 98,
		ElementReferenceExpression = 94,
		BinaryOperatorExpression = 101,
		BaseReferenceExpression = 103,
		CheckedExpression = 104,
		ComplexExpression = 105,
		QueryExpression = 106,
		ForStatement = 107,
		ContinueStatement = 108,
		UsingStatement = 109,
		SuperConsIn = 110
	}

	/// <summary>Bits of the flags byte of the lite operator expressions (bit 0 is the fake-node flag).</summary>
	public enum ElementFlags : byte
	{
		IsPostOperator = 2
	}
}
