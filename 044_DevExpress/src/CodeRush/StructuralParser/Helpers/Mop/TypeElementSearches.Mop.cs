namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Searches on a type element that its callers call as its own members.</summary>
	public static partial class TypeElementSearches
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
		/// <summary>The members named <paramref name="name"/> of the type, and of its ancestors when <paramref name="searchInAncestors"/>.</summary>
		public static IMemberElementCollection FindMembers(this ITypeElement type, string name, bool searchInAncestors)
		{
			return LiteModelUtils.FindMembers(type, name, new MemberFilter(), searchInAncestors);
		}
		/// <summary>The members named <paramref name="name"/> that the filter accepts, of the type and, when asked, of its ancestors.</summary>
		public static IMemberElementCollection FindMembers(this ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
		{
			return LiteModelUtils.FindMembers(type, name, filter, searchInAncestors);
		}
		/// <summary>The members named <paramref name="name"/> of the type and of its ancestors, as <paramref name="resolver"/> finds them.</summary>
		public static IMemberElementCollection FindMembers(this ITypeElement type, ISourceTreeResolver resolver, string name)
		{
			return LiteModelUtils.FindMembers(resolver, type, name, new MemberFilter(), true);
		}
	}
}
