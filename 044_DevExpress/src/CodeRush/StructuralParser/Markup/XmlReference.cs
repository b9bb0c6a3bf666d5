using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An entity reference of markup (&amp;lt;, &amp;amp;...) kept as a node of its own: Name is the
	/// entity's name (lt). 044's XML reader puts the characters of the predefined entities into the
	/// text around them, so a doc comment read here holds none (015's doc comment painter turns one into
	/// its character).
	/// </summary>
	[Serializable]
	public class XmlReference : XmlNode
	{
		public XmlReference()
		{
		}
		public XmlReference(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Markup; } }
	}
}
