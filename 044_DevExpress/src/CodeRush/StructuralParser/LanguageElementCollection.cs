using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of language elements.</summary>
	[Serializable]
	public partial class LanguageElementCollection : LanguageElementCollectionBase, IEnumerable<LanguageElement>
	{
		public LanguageElementCollection()
		{
		}
		public LanguageElementCollection(ICollection collection)
			: base(collection)
		{
		}

		public new LanguageElement this[int index]
		{
			get { return (LanguageElement)base[index]; }
			set { SetElement(index, value); }
		}

		/// <summary>The elements of a node list, in order.</summary>
		public static LanguageElementCollection FromNodeList(NodeList nodes)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (nodes != null)
				for (int i = 0; i < nodes.Count; i++)
					result.Add(nodes[i] as LanguageElement);
			return result;
		}
		/// <summary>Removes the elements from <paramref name="index"/> to the end.</summary>
		public void RemoveFrom(int index)
		{
			if (index >= 0 && index < Count)
				RemoveRange(index, Count - index);
		}
		/// <summary>Puts <paramref name="newElement"/> in the place of <paramref name="oldElement"/>; false when it is not in the list.</summary>
		public bool Replace(LanguageElement oldElement, LanguageElement newElement)
		{
			int index = IndexOf(oldElement);
			if (index < 0)
				return false;
			this[index] = newElement;
			return true;
		}

		IEnumerator<LanguageElement> IEnumerable<LanguageElement>.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
