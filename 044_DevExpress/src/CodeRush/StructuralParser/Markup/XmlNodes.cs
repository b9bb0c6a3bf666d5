using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A node of a parsed XML, HTML, ASP.NET or XAML document. Elements hold their attributes as
	/// detail nodes and their content (child elements, text, embedded code) as nodes.
	/// </summary>
	[Serializable]
	public abstract class XmlNode : LanguageElement, IXmlNode
	{
		protected XmlNode()
		{
		}
		protected XmlNode(string name)
		{
			Name = name ?? string.Empty;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlNode; } }
	}

	/// <summary>A node of a document type declaration; XmlNodeType tells which kind.</summary>
	[Serializable]
	public class BaseXmlNode : XmlNode, IBaseXmlNode
	{
		public BaseXmlNode()
		{
		}
		public BaseXmlNode(string name)
			: base(name)
		{
		}
		public virtual XmlNodeType XmlNodeType { get { return XmlNodeType.None; } }
	}

	/// <summary>One attribute of an &lt;!ATTLIST&gt; declaration.</summary>
	[Serializable]
	public class XmlAttributeDeclaration : BaseXmlNode, IXmlAttributeDeclaration
	{
		public XmlAttributeDeclaration()
		{
		}
		public XmlAttributeDeclaration(string name)
			: base(name)
		{
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.AttributeDeclaration; } }
	}

	/// <summary>An attribute: name="value". Value is the text between the quotes; ValueRange is where it stands.</summary>
	[Serializable]
	public class XmlAttribute : XmlNode, IXmlAttribute
	{
		string _Value = string.Empty;
		SourceRange _ValueRange;

		public XmlAttribute()
		{
		}
		public XmlAttribute(string name)
			: base(name)
		{
		}
		public XmlAttribute(string name, string value)
			: base(name)
		{
			Value = value;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttribute; } }
		public string Value
		{
			get { return _Value; }
			set { _Value = value ?? string.Empty; }
		}
		public SourceRange ValueRange
		{
			get { return _ValueRange; }
			set { _ValueRange = value; }
		}
		public void SetValueRange(SourceRange range)
		{
			_ValueRange = range;
		}
		/// <summary>How the value is quoted in the code.</summary>
		public QuoteType AttributeQuoteType { get; set; }
		TextRange IXmlAttribute.ValueRange { get { return _ValueRange; } }
	}

	/// <summary>How an attribute's value is quoted: not at all, 'so' or "so".</summary>
	public enum QuoteType
	{
		None,
		SingleQuote,
		DoubleQuote
	}

	/// <summary>
	/// An attribute of an HTML element. Where its value holds code, InlineExpression is that code
	/// as an expression (a XAML markup extension, an ASP.NET data binding), and ScriptCode the
	/// statements of a client script (onclick="...") in ScriptLanguage.
	/// </summary>
	[Serializable]
	public class HtmlAttribute : XmlAttribute, IHtmlAttribute
	{
		Expression _InlineExpression;
		DotNetLanguageType _ScriptLanguage;

		public HtmlAttribute()
		{
		}
		public HtmlAttribute(string name)
			: base(name)
		{
		}
		public HtmlAttribute(string name, string value)
			: base(name, value)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlAttribute; } }
		public Expression InlineExpression
		{
			get { return _InlineExpression; }
			set { SetOwnedPart(ref _InlineExpression, value); }
		}
		public DotNetLanguageType ScriptLanguage
		{
			get { return _ScriptLanguage; }
			set { _ScriptLanguage = value; }
		}
		/// <summary>The CSS declarations of a style attribute's value, with their ranges; null for another attribute.</summary>
		public CssPropertyDeclarationCollection StyleProperties
		{
			get
			{
				if (!string.Equals(Name, "style", StringComparison.OrdinalIgnoreCase) || Value == null)
					return null;
				return new Css.CssParser().ParseDeclarations(Value, ValueRange.Start);
			}
		}
		/// <summary>The script elements parsed from the value, or null when the value holds none.</summary>
		public LanguageElementCollection ScriptCode
		{
			get
			{
				if (NodeCount == 0)
					return null;
				LanguageElementCollection result = new LanguageElementCollection();
				foreach (LanguageElement node in Nodes)
					result.Add(node);
				return result;
			}
		}
		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_InlineExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_InlineExpression == oldElement)
				_InlineExpression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlAttribute attribute = source as HtmlAttribute;
			if (attribute == null)
				return;
			_ScriptLanguage = attribute._ScriptLanguage;
			_InlineExpression = GetClonedNode(attribute, attribute._InlineExpression) as Expression;
		}
		IExpression IHtmlAttribute.InlineExpression { get { return _InlineExpression; } }
	}

	/// <summary>
	/// The attributes of an HTML element, in the order they are written; found by name without
	/// regard to case. The element's own list is live: what is added to it or removed from it is
	/// added to or removed from the element (as its detail nodes).
	/// </summary>
	public class HtmlAttributeCollection : NodeList, IHtmlAttributeCollection, IEnumerable<HtmlAttribute>
	{
		readonly HtmlElement _Owner;

		public HtmlAttributeCollection()
		{
		}
		public HtmlAttributeCollection(ICollection attributes)
			: base(attributes)
		{
		}
		internal HtmlAttributeCollection(HtmlElement owner)
		{
			_Owner = owner;
		}
		public new HtmlAttribute this[int index] { get { return base[index] as HtmlAttribute; } }
		/// <summary>The first attribute with this name (case-insensitive), or null.</summary>
		public HtmlAttribute this[string name]
		{
			get
			{
				int index = IndexOf(name);
				return index < 0 ? null : this[index];
			}
		}
		public int IndexOf(string name)
		{
			if (name == null)
				return -1;
			for (int i = 0; i < Count; i++)
			{
				HtmlAttribute attribute = this[i];
				if (attribute != null && string.Compare(attribute.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			}
			return -1;
		}
		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}
		public override int Add(object value)
		{
			int index = base.Add(value);
			Attach(value);
			return index;
		}
		public override void Insert(int index, object value)
		{
			base.Insert(index, value);
			Attach(value);
		}
		public override void InsertRange(int index, ICollection c)
		{
			base.InsertRange(index, c);
			if (c != null)
				foreach (object value in c)
					Attach(value);
		}
		public override void Remove(object obj)
		{
			int index = base.IndexOf(obj);
			if (index >= 0)
				RemoveAt(index);
		}
		public override void RemoveAt(int index)
		{
			object value = base[index];
			base.RemoveAt(index);
			Detach(value);
		}
		public override void Clear()
		{
			object[] values = ToArray();
			base.Clear();
			foreach (object value in values)
				Detach(value);
		}
		void Attach(object value)
		{
			LanguageElement attribute = value as LanguageElement;
			if (_Owner != null && attribute != null && !_Owner.DetailNodes.Contains(attribute))
				_Owner.AddDetailNode(attribute);
		}
		void Detach(object value)
		{
			if (_Owner != null)
				_Owner.RemoveDetailNode(value as LanguageElement);
		}
		/// <summary>Puts an attribute in place of another without touching the owner's detail nodes (they already changed).</summary>
		internal void ReplaceWithoutNotify(LanguageElement oldAttribute, LanguageElement newAttribute)
		{
			int index = base.IndexOf(oldAttribute);
			if (index < 0)
				return;
			if (newAttribute is HtmlAttribute)
				base[index] = newAttribute;
			else
				base.RemoveAt(index);
		}
		public new IEnumerator<HtmlAttribute> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		IHtmlAttribute IHtmlAttributeCollection.this[int index] { get { return this[index]; } }
	}

	/// <summary>
	/// An element of an HTML or ASP.NET page, or of a XAML file: its tag name, its attributes
	/// (also its detail nodes) and its content (nodes). InnerRange is the range of the content
	/// between the start tag and the end tag; CloseTagNameRange the name in the end tag, empty
	/// for an empty tag (&lt;a/&gt;).
	/// </summary>
	/// <summary>The kind of an HTML tag, as the tag's name gives it.</summary>
	public enum HtmlElementType
	{
		Unknown,
		Html
	}

	[Serializable]
	public class HtmlElement : XmlElement, IHtmlElement
	{
		HtmlAttributeCollection _Attributes;

		public HtmlElement()
		{
			_Attributes = new HtmlAttributeCollection(this);
		}
		public HtmlElement(string name)
			: base(name)
		{
			_Attributes = new HtmlAttributeCollection(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlElement; } }
		/// <summary>The kind of tag, by its name in any case; Unknown for a name with no kind of its own.</summary>
		public HtmlElementType HtmlElementType
		{
			get { return string.Equals(Name, "html", StringComparison.OrdinalIgnoreCase) ? HtmlElementType.Html : HtmlElementType.Unknown; }
		}
		public SourceRange InnerRange { get; set; }
		bool? _HasCloseTag;
		/// <summary>Whether the element is closed by an end tag: as parsed, or as set for code to be generated (one built in code and not empty is).</summary>
		public bool HasCloseTag
		{
			get { return _HasCloseTag ?? (!IsEmptyTag && (!CloseTagNameRange.IsEmpty || Range.IsEmpty)); }
			set { _HasCloseTag = value; IsEmptyTag = !value; }
		}
		/// <summary>The end tag (&lt;/name&gt;): from the end of the content to the end of the element; empty without one.</summary>
		public SourceRange BlockEnd { get { return HasCloseTag && !InnerRange.IsEmpty ? new SourceRange(InnerRange.End, Range.End) : SourceRange.Empty; } }
		/// <summary>The attributes, in order; a live list (never null).</summary>
		public HtmlAttributeCollection Attributes { get { return _Attributes; } }
		public bool HasAttributes { get { return _Attributes.Count > 0; } }
		public void AddAttribute(HtmlAttribute attribute)
		{
			if (attribute != null)
				_Attributes.Add(attribute);
		}
		public HtmlAttribute AddAttribute(string name, string value)
		{
			HtmlAttribute attribute = new HtmlAttribute(name, value);
			AddAttribute(attribute);
			return attribute;
		}
		/// <summary>Adds an attribute written between these quotes.</summary>
		public HtmlAttribute AddAttribute(string name, string value, QuoteType quoteType)
		{
			HtmlAttribute attribute = AddAttribute(name, value);
			attribute.AttributeQuoteType = quoteType;
			return attribute;
		}
		public void RemoveAttribute(HtmlAttribute attribute)
		{
			_Attributes.Remove(attribute);
		}
		/// <summary>The attribute with this name (case-insensitive), or null.</summary>
		public new XmlAttribute GetAttribute(string name)
		{
			return _Attributes[name];
		}
		/// <summary>The value of the attribute with this name, or null where the element has none.</summary>
		public string GetAttributeValue(string name)
		{
			XmlAttribute attribute = GetAttribute(name);
			return attribute == null ? null : attribute.Value;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			_Attributes.ReplaceWithoutNotify(oldElement, newElement);
		}
		/// <summary>The clone's attributes are its copies of the source's attributes (cloned with the detail nodes).</summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			HtmlElement element = source as HtmlElement;
			_Attributes = new HtmlAttributeCollection(this);
			if (element == null)
				return;
			foreach (HtmlAttribute attribute in element._Attributes)
			{
				HtmlAttribute copy = GetClonedNode(element, attribute) as HtmlAttribute;
				if (copy != null)
					_Attributes.Add(copy);
			}
		}
		IHtmlAttributeCollection IHtmlElement.Attributes { get { return _Attributes; } }
	}

	/// <summary>An ASP.NET directive: &lt;%@ Name attributes %&gt;; Name is the directive's name (Page, Control, MasterType...).</summary>
	[Serializable]
	public class AspDirective : HtmlElement, IAspDirective
	{
		public AspDirective()
		{
		}
		public AspDirective(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AspDirective; } }
	}

	/// <summary>The &lt;%@ Master %&gt; directive of a master page.</summary>
	[Serializable]
	public class MasterDirective : PageDirective
	{
		public MasterDirective()
			: base("Master")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MasterDeclaration; } }
	}

	/// <summary>
	/// Code embedded in a page: &lt;% ... %&gt;, or Razor's @... The code's elements are its
	/// nodes (detail nodes for Razor). IsFunctionsEmbedding marks a Razor @functions { } block,
	/// whose members belong to the page's class.
	/// </summary>
	[Serializable]
	public partial class AspCodeEmbedding : HtmlElement, IAspCodeEmbedding
	{
		public AspCodeEmbedding()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AspCodeEmbedding; } }
		public bool IsRazorEmbedding { get; set; }
		public bool IsFunctionsEmbedding { get; set; }
	}

	/// <summary>A &lt;script&gt; element: its language, its text, and the range of the code between its tags.</summary>
	[Serializable]
	public class HtmlScriptDefinition : HtmlElement, IHtmlScriptDefinition
	{
		string _ScriptText = string.Empty;

		public HtmlScriptDefinition()
			: base("script")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlScriptDefinition; } }
		public DotNetLanguageType Language { get; set; }
		public string ScriptText
		{
			get { return _ScriptText; }
			set { _ScriptText = value ?? string.Empty; }
		}
		public SourceRange CodeRange { get; set; }
	}

	/// <summary>A &lt;style&gt; element: its style text and where that text stands.</summary>
	[Serializable]
	public class HtmlStyleDefinition : HtmlElement, IHtmlStyleDefinition
	{
		string _StyleText = string.Empty;

		public HtmlStyleDefinition()
			: base("style")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlStyleDefinition; } }
		public string StyleText
		{
			get { return _StyleText; }
			set { _StyleText = value ?? string.Empty; }
		}
		public SourceRange TextRange { get; set; }
		TextRange IHtmlStyleDefinition.TextRange { get { return TextRange; } }
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The text between tags; Name is the text.</summary>
	[Serializable]
	public class XmlText : XmlNode
	{
		public XmlText()
		{
		}
		public XmlText(string text)
			: base(text)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlText; } }
		/// <summary>The text itself, which the node keeps as its name.</summary>
		public string Text { get { return Name; } set { Name = value; } }
	}

	/// <summary>The text between the tags of an HTML, ASP.NET, XAML or XML document (XmlText stays the text of doc comments).</summary>
	[Serializable]
	public class HtmlText : XmlText
	{
		public HtmlText()
		{
		}
		public HtmlText(string text)
			: base(text)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlText; } }
	}

	/// <summary>A processing instruction, &lt;?target data?&gt;; Name is the target. One that opens an XML literal makes it a document.</summary>
	[Serializable]
	public class XmlProcessingInstruction : XmlNode
	{
		public XmlProcessingInstruction()
		{
		}
		public XmlProcessingInstruction(string target)
			: base(target)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlProcessingInstructionElement; } }
	}

	/// <summary>
	/// Visual Basic's Imports &lt;xmlns:prefix="namespace"&gt;: Name is the prefix (empty for the
	/// default namespace) and NamespaceName the namespace.
	/// </summary>
	[Serializable]
	public class XmlNamespaceReference : NamespaceReference, IXmlNamespaceReference
	{
		string _NamespaceName = string.Empty;

		public XmlNamespaceReference()
		{
		}
		public XmlNamespaceReference(string prefix, string namespaceName)
			: base(prefix)
		{
			NamespaceName = namespaceName;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlNamespaceReference; } }
		public string NamespaceName
		{
			get { return _NamespaceName; }
			set { _NamespaceName = value ?? string.Empty; }
		}
	}
}
