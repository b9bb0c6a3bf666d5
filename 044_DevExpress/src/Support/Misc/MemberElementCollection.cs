using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of member declarations.</summary>
	[Serializable]
	public class MemberElementCollection : NodeList, IMemberElementCollection
	{
		IMemberElement IMemberElementCollection.this[int index] { get { return this[index] as IMemberElement; } }
		int IMemberElementCollection.IndexOf(IMemberElement member) { return IndexOf(member); }
	}
}
