namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Walks a qualified chain (a.b.c, a.b().c[0]): each link is qualified by the one before it,
	/// the head has no qualifier, and the end is the link that nothing qualifies further.
	/// </summary>
	public static class QualifiedExpressionHelper
	{
		static Expression GetQualifier(LanguageElement element)
		{
			IHasQualifier qualified = element as IHasQualifier;
			return qualified == null ? null : qualified.Qualifier;
		}
		/// <summary>The head of the chain the element is in, going down its qualifiers (a of a.b.c).</summary>
		public static LanguageElement GetStartElement(LanguageElement element)
		{
			if (element == null)
				return null;
			LanguageElement current = element;
			for (Expression qualifier = GetQualifier(current); qualifier != null; qualifier = GetQualifier(current))
				current = qualifier;
			return current;
		}
		/// <summary>The end of the chain the element is in, going up while the parent is qualified by it (c of a.b.c).</summary>
		public static LanguageElement GetEndElement(LanguageElement element)
		{
			if (element == null)
				return null;
			LanguageElement current = element;
			while (current.Parent != null && GetQualifier(current.Parent) == current)
				current = current.Parent;
			return current;
		}
		public static LanguageElement GetEndExpression(LanguageElement element)
		{
			return GetEndElement(element);
		}
		/// <summary>The link of the element's chain at the level (1 for the head); null where the chain is shorter.</summary>
		public static LanguageElement GetByLevel(LanguageElement element, int level)
		{
			for (Expression current = GetEndElement(element) as Expression; current != null; current = GetQualifier(current))
				if (current.Level == level)
					return current;
			return null;
		}
		/// <summary>
		/// True when every link of the chain is a plain name, of an element or of a type
		/// (System.Collections.ArrayList), so that the whole chain can be looked up by its full
		/// name; false where a call, an indexer, this or any other expression stands in it.
		/// </summary>
		public static bool HasCleanReferences(IElement expression)
		{
			if (expression == null)
				return false;
			for (IElement current = expression; current != null; )
			{
				if (!(current is IElementReferenceExpression) && !(current is ITypeReferenceExpression))
					return false;
				IWithSource qualified = current as IWithSource;
				current = qualified == null ? null : qualified.Source;
			}
			return true;
		}
	}
}
