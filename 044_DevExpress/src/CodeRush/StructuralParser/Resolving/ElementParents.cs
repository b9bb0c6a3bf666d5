namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Walks up from an element to an enclosing element of a given kind.</summary>
	public static class ElementParents
	{
		/// <summary>The nearest ancestor of the element (not the element itself) that is a <typeparamref name="T"/>; null when none is.</summary>
		public static T GetParent<T>(this IElement element) where T : class, IElement
		{
			if (element == null)
				return null;
			for (IElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				T result = parent as T;
				if (result != null)
					return result;
			}
			return null;
		}
	}
}
