namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>A reference to the type, by its full name where useFullName is set (162's create ternary simplifies it after).</summary>
		public static TypeReferenceExpression CreateTypeReference(ITypeElement type, bool useFullName)
		{
			return CreateTypeReferenceExpression(type, useFullName);
		}
	}
}
