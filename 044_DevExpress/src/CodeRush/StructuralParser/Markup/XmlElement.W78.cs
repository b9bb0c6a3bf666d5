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
		/// <summary>The end tag (&lt;/name&gt;) as HtmlElement gives it (a document's elements are HtmlElements); for
		/// a documentation comment's element, from the "&lt;/" before its end tag's name to its end; empty without one
		/// (011's table picker inserts before it).</summary>
		public SourceRange BlockEnd
		{
			get
			{
				HtmlElement html = this as HtmlElement;
				if (html != null)
					return html.BlockEnd;
				if (IsEmptyTag || CloseTagNameRange.IsEmpty)
					return SourceRange.Empty;
				SourcePoint start = CloseTagNameRange.Start;
				return new SourceRange(new SourcePoint(start.Line, start.Offset - 2), Range.End);
			}
		}
	}
}
