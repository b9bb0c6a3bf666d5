namespace DevExpress.CodeRush.StructuralParser
{
	public static class TypeElementExtensions
	{
		/// <summary>The types of the active solution that derive from the type, directly or not (LiteModelUtils).</summary>
		public static ITypeElement[] GetAllDescendants(this ITypeElement type)
		{
			return LiteModelUtils.GetAllDescendants(type);
		}
	}
}
