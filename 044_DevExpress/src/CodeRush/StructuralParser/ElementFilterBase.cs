namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A filter that keeps what Apply accepts and never skips children by default.</summary>
	public abstract class ElementFilterBase : IElementCollectionFilter
	{
		public abstract bool Apply(IElement element);

		public virtual bool SkipChildren(IElement element)
		{
			return false;
		}

		/// <summary>The elements of the collection that Apply accepts, in their order.</summary>
		public virtual IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			for (int i = 0; i < elements.Count; i++)
			{
				IElement element = elements[i];
				if (Apply(element))
					result.Add(element);
			}
			return result;
		}
	}

	/// <summary>A filter that can also thin out a whole collection at once.</summary>
	public interface IElementCollectionFilter : IElementFilter
	{
		IElementCollection Apply(IElementCollection elements);
	}
}
