using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>&lt;%@ Page ... %&gt;: the page's language, base class, code file and master page, as attributes.</summary>
	[Serializable]
	public class PageDirective : AspDirective
	{
		public PageDirective()
			: base("Page")
		{
		}
		protected PageDirective(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PageDirective; } }
		/// <summary>The master page and the code file the directive names (its MasterPageFile and CodeFile attributes).</summary>
		public string MasterPageFile { get { return GetAttributeValue("MasterPageFile"); } set { SetAttribute("MasterPageFile", value); } }
		public string CodeFile { get { return GetAttributeValue("CodeFile"); } set { SetAttribute("CodeFile", value); } }
		void SetAttribute(string name, string value)
		{
			HtmlAttribute attribute = Attributes[name];
			if (attribute != null)
				attribute.Value = value;
			else
				AddAttribute(name, value);
		}
	}

	/// <summary>&lt;%@ Register TagPrefix=... %&gt;: a tag prefix for user controls (TagName, Src) or for a namespace (Namespace, Assembly).</summary>
	[Serializable]
	public class RegisterDirective : AspDirective
	{
		public RegisterDirective()
			: base("Register")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.RegisterDirective; } }
		public string TagPrefix { get { return GetAttributeValue("TagPrefix"); } }
		public string TagName { get { return GetAttributeValue("TagName"); } }
		public string Namespace { get { return GetAttributeValue("Namespace"); } }
		public string Assembly { get { return GetAttributeValue("Assembly"); } }
	}

	/// <summary>The &lt;%@ Import Namespace="..." %&gt; directive; Namespace is the imported namespace.</summary>
	[Serializable]
	public class AspImportDirective : AspDirective
	{
		public AspImportDirective()
			: base("Import")
		{
		}
		public string Namespace { get { return GetAttributeValue("Namespace"); } }
	}

	/// <summary>A Razor directive naming a type: @model Type or @inherits Type; ModelRange is where the type name stands.</summary>
	[Serializable]
	public abstract class RazorTypeDirective : AspDirective
	{
		string _Model = string.Empty;

		protected RazorTypeDirective(string name)
			: base(name)
		{
		}
		public string Model
		{
			get { return _Model; }
			set { _Model = value ?? string.Empty; }
		}
		public SourceRange ModelRange { get; set; }
	}

	/// <summary>@model Type: the type of the page's model.</summary>
	[Serializable]
	public class RazorModelDirective : RazorTypeDirective
	{
		public RazorModelDirective()
			: base("model")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.RazorModelDirective; } }
	}

	/// <summary>@inherits Type: the page's base class.</summary>
	[Serializable]
	public class RazorInheritsDirective : RazorTypeDirective
	{
		public RazorInheritsDirective()
			: base("inherits")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.RazorInheritsDirective; } }
	}

	/// <summary>Which part of a server control's or XAML element's tag the caret is on.</summary>
	public enum ActiveHtmlTagPart
	{
		None,
		/// <summary>The name of an element's own tag (Button).</summary>
		Root_Name,
		/// <summary>The name of a property element's tag (Button.Content).</summary>
		InnerTag,
		/// <summary>One of the attributes.</summary>
		Attribute
	}

	/// <summary>
	/// An element that stands for an object: an ASP.NET server control (asp:Button) or a XAML
	/// element. Its tag name may carry a prefix (TagPrefix:TagName), and a property element's tag
	/// name is Type.Property. ActiveHtmlTagPart tells which part of the tag the caret is on, as
	/// EvaluateActivePart found it.
	/// </summary>
	[Serializable]
	public class ServerControlElement : HtmlElement
	{
		SourceRange _TagNameRange;

		public ServerControlElement()
		{
		}
		public ServerControlElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ServerControlElement; } }
		/// <summary>The prefix before ':' in the tag name, or an empty string.</summary>
		public string TagPrefix
		{
			get
			{
				int index = Name == null ? -1 : Name.IndexOf(':');
				return index < 0 ? string.Empty : Name.Substring(0, index);
			}
		}
		/// <summary>The tag name without its prefix.</summary>
		public string TagName
		{
			get
			{
				int index = Name == null ? -1 : Name.IndexOf(':');
				return index < 0 ? Name : Name.Substring(index + 1);
			}
		}
		/// <summary>The range of the name in the start tag (the name range where none was set).</summary>
		public SourceRange TagNameRange
		{
			get { return _TagNameRange.IsEmpty ? NameRange : _TagNameRange; }
			set { _TagNameRange = value; }
		}
		public ActiveHtmlTagPart ActiveHtmlTagPart { get; set; }

		/// <summary>Sets ActiveHtmlTagPart from where the caret is: on an attribute, on the tag name, or elsewhere.</summary>
		public void EvaluateActivePart(SourcePoint caret)
		{
			foreach (HtmlAttribute attribute in Attributes)
				if (attribute.Range.Contains(caret))
				{
					ActiveHtmlTagPart = ActiveHtmlTagPart.Attribute;
					return;
				}
			if (TagNameRange.Contains(caret) || (!CloseTagNameRange.IsEmpty && CloseTagNameRange.Contains(caret)))
				ActiveHtmlTagPart = TagName != null && TagName.IndexOf('.') > 0 ? ActiveHtmlTagPart.InnerTag : ActiveHtmlTagPart.Root_Name;
			else
				ActiveHtmlTagPart = ActiveHtmlTagPart.None;
		}
		/// <summary>
		/// For a property element's tag (Type.Property): the property's name, with the type's name
		/// in <paramref name="typeName"/>. For any other tag: null, with the tag name (without
		/// prefix) in <paramref name="typeName"/>.
		/// </summary>
		public string GetPropertyName(out string typeName)
		{
			string name = TagName ?? string.Empty;
			int dot = name.LastIndexOf('.');
			if (dot <= 0)
			{
				typeName = name;
				return null;
			}
			typeName = name.Substring(0, dot);
			return name.Substring(dot + 1);
		}
	}
}
