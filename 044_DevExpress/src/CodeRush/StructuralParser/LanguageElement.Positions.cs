namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Where an element lies against a point or another element (as the extractions compare
	/// expressions and declarations), the first child node, and the enclosing method or accessor
	/// that may also be an anonymous method or lambda.
	/// </summary>
	public abstract partial class LanguageElement
	{
		/// <summary>True when the element starts before the point.</summary>
		public bool StartsBefore(SourcePoint point)
		{
			return Range.Start < point;
		}
		/// <summary>True when the element starts before the other one starts.</summary>
		public bool StartsBefore(LanguageElement element)
		{
			return element != null && StartsBefore(element.Range.Start);
		}
		/// <summary>True when the element starts after the point.</summary>
		public bool StartsAfter(SourcePoint point)
		{
			return Range.Start > point;
		}
		/// <summary>True when the element starts after the other one starts.</summary>
		public bool StartsAfter(LanguageElement element)
		{
			return element != null && StartsAfter(element.Range.Start);
		}
		/// <summary>True when the element ends before the point.</summary>
		public bool EndsBefore(SourcePoint point)
		{
			return Range.End < point;
		}
		/// <summary>True when the other element's range lies inside this one's.</summary>
		public bool Contains(LanguageElement element)
		{
			return element != null && Range.Contains(element.Range);
		}
		/// <summary>The first child node, or null.</summary>
		public LanguageElement FirstNode
		{
			get { return FirstChild; }
		}
		/// <summary>
		/// The nearest method or accessor among itself and its ancestors; with includeLambda, an
		/// anonymous method or lambda on the way counts as well (JavaScript's functions are such).
		/// </summary>
		public LanguageElement GetParentMethodOrAccessor(bool includeLambda)
		{
			if (!includeLambda)
				return GetParentMethodOrAccessor();
			for (LanguageElement element = this; element != null; element = element.Parent)
				if (element is AnonymousMethodExpression || IsMethodOrAccessor(element.ElementType))
					return element;
			return null;
		}
	}
}
