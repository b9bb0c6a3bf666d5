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
		/// looks up a parameter's description (w93): Param.</summary>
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
	}
}
