namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Where a Managed C++ array creation writes its __gc or __nogc: before the element type, or after it.</summary>
	public enum ArrayKindModifier
	{
		Unknown,
		Before,
		After
	}
}
