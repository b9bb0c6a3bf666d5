using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element of an XML documentation comment (&lt;summary&gt;, &lt;param name="x"&gt;...):
	/// its attributes are its detail nodes, its content (text and elements) its nodes.
	/// </summary>
	[Serializable]
	public partial class XmlElement : XmlNode
	{
		public XmlElement()
		{
		}
		public XmlElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlElement; } }
		/// <summary>Written as &lt;name/&gt;, with no content and no end tag.</summary>
		public bool IsEmptyTag { get; set; }
		/// <summary>The name in the end tag; empty where there is none.</summary>
		public SourceRange CloseTagNameRange { get; set; }
		/// <summary>The attribute with this name (case-sensitive, as in XML), or null.</summary>
		public XmlAttribute GetAttribute(string name)
		{
			for (int i = 0; i < DetailNodeCount; i++)
			{
				XmlAttribute attribute = DetailNodes[i] as XmlAttribute;
				if (attribute != null && attribute.Name == name)
					return attribute;
			}
			return null;
		}
		/// <summary>The value of the attribute with this name, or an empty string where there is none.</summary>
		public string GetValue(string name)
		{
			XmlAttribute attribute = GetAttribute(name);
			return attribute == null ? string.Empty : attribute.Value;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			XmlElement element = source as XmlElement;
			if (element == null)
				return;
			IsEmptyTag = element.IsEmptyTag;
			CloseTagNameRange = element.CloseTagNameRange;
		}
	}
}
