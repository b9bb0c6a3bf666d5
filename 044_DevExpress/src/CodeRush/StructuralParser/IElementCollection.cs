using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of elements of either model (full language elements or light elements).</summary>
	[Serializable]
	public partial class IElementCollection : NodeList, IEnumerable<IElement>
	{
		public IElementCollection()
		{
		}
		public IElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		public IElementCollection(ICollection collection)
			: base(collection)
		{
		}

		public new IElement this[int index]
		{
			get { return (IElement)base[index]; }
			set { base[index] = value; }
		}

		/// <summary>The elements as language elements; light elements are converted.</summary>
		public LanguageElementCollection ToLanguageElementCollection()
		{
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < Count; i++)
			{
				IElement element = this[i];
				LanguageElement languageElement = element == null ? null : element.ToLanguageElement();
				if (languageElement != null)
					result.Add(languageElement);
			}
			return result;
		}

		IEnumerator<IElement> IEnumerable<IElement>.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
