namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Searches on a type element that its callers call as its own members.</summary>
	public static class TypeElementSearches
	{
		/// <summary>The types that descend from <paramref name="type"/> in the active solution.</summary>
		public static ITypeElement[] GetDescendants(this ITypeElement type)
		{
			return LiteModelUtils.GetDescendants(type);
		}
		/// <summary>The types within <paramref name="scope"/> that descend from <paramref name="type"/>.</summary>
		public static ITypeElement[] GetDescendants(this ITypeElement type, IElement scope)
		{
			return LiteModelUtils.GetDescendants(type, scope);
		}
		/// <summary>The members named <paramref name="name"/> of the type and of its ancestors, as <paramref name="resolver"/> finds them.</summary>
		public static IMemberElementCollection FindMembers(this ITypeElement type, ISourceTreeResolver resolver, string name)
		{
			return LiteModelUtils.FindMembers(resolver, type, name, new MemberFilter(), true);
		}
	}
}
