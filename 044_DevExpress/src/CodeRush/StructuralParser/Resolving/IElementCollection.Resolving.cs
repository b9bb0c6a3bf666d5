using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class IElementCollection
	{
		/// <summary>Adds the elements of a sequence, in order; callers holding a collection cast it to pick this overload.</summary>
		public void AddRange(IEnumerable<IElement> elements)
		{
			if (elements == null)
				return;
			foreach (IElement element in elements)
				Add(element);
		}
		/// <summary>The first element whose full name is the given one; null when none is.</summary>
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			if (string.IsNullOrEmpty(fullName))
				return null;
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			foreach (object item in this)
			{
				IElement element = item as IElement;
				if (element != null && string.Equals(element.FullName, fullName, comparison))
					return element;
			}
			return null;
		}
	}
}
