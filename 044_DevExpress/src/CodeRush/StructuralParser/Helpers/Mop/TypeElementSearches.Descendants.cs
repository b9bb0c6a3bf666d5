namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class TypeElementSearches
	{
		/// <summary>The types that descend from <paramref name="type"/>, as <paramref name="resolver"/> finds them (push member down's targets).</summary>
		public static ITypeElement[] GetDescendants(this ITypeElement type, ISourceTreeResolver resolver)
		{
			return LiteModelUtils.GetDescendants(resolver, type);
		}
	}
}
