using System;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class XmlElement
	{
		/// <summary>The first attribute with this name, its case ignored or not (106's ASP searcher), or null.</summary>
		public XmlAttribute GetAttribute(string name, bool ignoreCase)
		{
			HtmlElement html = this as HtmlElement;
			int count = html != null ? html.Attributes.Count : DetailNodeCount;
			for (int i = 0; i < count; i++)
			{
				XmlAttribute attribute = (html != null ? html.Attributes[i] : DetailNodes[i]) as XmlAttribute;
				if (attribute != null && string.Compare(attribute.Name, name, ignoreCase) == 0)
					return attribute;
			}
			return null;
		}
	}
}
