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
			set { base[index] = value; }
		}

		IEnumerator<LanguageElement> IEnumerable<LanguageElement>.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
