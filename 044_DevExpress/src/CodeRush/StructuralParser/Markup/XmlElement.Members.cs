using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The kind of an element of an XML documentation comment, by its tag.</summary>
	public enum XmlElementType
	{
		/// <summary>A tag of no kind below.</summary>
		GenericElement,
		/// <summary>&lt;param name="x"&gt;.</summary>
		Param,
		/// <summary>&lt;paramref name="x"/&gt;.</summary>
		ParamRef,
		/// <summary>&lt;summary&gt;, the base of a documentation comment (015's doc comment painter).</summary>
		BaseDoc,
		/// <summary>&lt;returns&gt;.</summary>
		Return,
		/// <summary>&lt;remarks&gt;.</summary>
		Remark,
		/// <summary>A tag that describes a declared name by its name attribute (&lt;param name="x"&gt;), as decompose parameters
		/// looks up a parameter's description: Param.</summary>
		Tag = Param
	}

	public partial class XmlElement
	{
		/// <summary>The kind of the element, by its tag's name.</summary>
		public XmlElementType XmlElementType
		{
			get
			{
				switch (Name)
				{
					case "param": return XmlElementType.Param;
					case "paramref": return XmlElementType.ParamRef;
					case "summary": return XmlElementType.BaseDoc;
					case "returns": return XmlElementType.Return;
					case "remarks": return XmlElementType.Remark;
					default: return XmlElementType.GenericElement;
				}
			}
		}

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

		/// <summary>The element's attributes: its detail nodes (decompose parameters reads a param tag's name).</summary>
		public NodeList XmlAttributes { get { return DetailNodes; } }
	}
}
