namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Indexes into the element image list for the lite expressions that name their image
	/// instead of writing its number (the other lite elements return the number directly).
	/// </summary>
	public enum ElementImageIndex
	{
		AssignmentExpression = 1,
		ElementReferenceExpression = 94,
		PrimitiveExpression = 97,
		TypeReferenceExpression = 98,
		BinaryOperatorExpression = 101,
		BaseReferenceExpression = 103,
		CheckedExpression = 104,
		ComplexExpression = 105
	}
}
