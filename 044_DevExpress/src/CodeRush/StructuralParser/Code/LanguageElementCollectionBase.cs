using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of elements of the full model: the base of the typed element lists (LanguageElementCollection, ExpressionCollection).</summary>
	[Serializable]
	public partial class LanguageElementCollectionBase : NodeList
	{
		public LanguageElementCollectionBase()
		{
		}
		public LanguageElementCollectionBase(ICollection collection)
			: base(collection)
		{
		}
	}
}
