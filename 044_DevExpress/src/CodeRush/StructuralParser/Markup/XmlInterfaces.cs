using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element of a page's markup (its HTML, XML or XAML nodes and its CSS), as against the code
	/// embedded in the page (server code, Razor code, client script).
	/// </summary>
	public interface IMarkupElement : IElement
	{
	}
	/// <summary>A node of an XML, HTML, ASP.NET or XAML document.</summary>
	public interface IXmlNode : IMarkupElement
	{
	}
	/// <summary>An element (tag) of an XML document.</summary>
	public interface IXmlElement : IXmlNode
	{
	}
	/// <summary>An attribute of an XML element: its name, its value without quotes, and where the value stands.</summary>
	public interface IXmlAttribute : IXmlNode
	{
		string Value { get; }
		TextRange ValueRange { get; }
	}
	/// <summary>A node of a document type declaration.</summary>
	public interface IBaseXmlNode : IXmlNode
	{
		XmlNodeType XmlNodeType { get; }
	}
	public interface IXmlCharReference : IBaseXmlNode
	{
	}
	public interface IXmlCharacterData : IBaseXmlNode
	{
	}
	public interface IXmlName : IBaseXmlNode
	{
	}
	public interface IXmlAttributeDeclaration : IBaseXmlNode
	{
	}
	public interface IXmlAttributeDeclarationCollection : ICollection
	{
		IXmlAttributeDeclaration this[int index] { get; }
	}
	/// <summary>An &lt;!ATTLIST&gt; declaration.</summary>
	public interface IXmlAttributeListDeclaration : IBaseXmlNode
	{
		IXmlAttributeDeclarationCollection AttributesDecl { get; }
	}
	/// <summary>An external identifier (SYSTEM or PUBLIC) of a declaration.</summary>
	public interface INewExternalIDLink : IBaseXmlNode
	{
	}
	public interface INewExternalIDSystemLink : IBaseXmlNode
	{
	}
	public interface INewExternalPublicLink : INewExternalIDLink
	{
	}
	/// <summary>The content specification of an &lt;!ELEMENT&gt; declaration.</summary>
	public interface IXmlBaseContentSpec : IBaseXmlNode
	{
	}
	/// <summary>ANY.</summary>
	public interface IXmlAnyContentSpec : IXmlBaseContentSpec
	{
	}
	/// <summary>EMPTY.</summary>
	public interface IXmlEmptyContentSpec : IXmlBaseContentSpec
	{
	}
	/// <summary>(#PCDATA | ...)*.</summary>
	public interface IXmlMixedContentSpec : IXmlBaseContentSpec
	{
	}
	/// <summary>Element content: one content particle.</summary>
	public interface IXmlChildrenContentSpec : IXmlBaseContentSpec
	{
		IXmlContentParticle Source { get; }
	}
	public interface IXmlContentParticle : IBaseXmlNode
	{
	}
	public interface IXmlContentParticleCollection : ICollection
	{
		IXmlContentParticle this[int index] { get; }
	}
	/// <summary>A particle that names an element.</summary>
	public interface IXmlNamedContentParticle : IXmlContentParticle
	{
		IXmlName ParticleName { get; }
	}
	/// <summary>A list of particles: a choice (a | b) or a sequence (a, b).</summary>
	public interface IXmlSequencedContentParticle : IXmlContentParticle
	{
		IXmlContentParticleCollection Particles { get; }
	}
	public interface IXmlChoiceContentParticle : IXmlSequencedContentParticle
	{
	}
	public interface IXmlSequenceContentParticle : IXmlSequencedContentParticle
	{
	}

	/// <summary>An element of an HTML or ASP.NET page, or of a XAML file, with its attributes.</summary>
	public interface IHtmlElement : IXmlElement
	{
		IHtmlAttributeCollection Attributes { get; }
	}
	/// <summary>An attribute of an HTML element; its value may hold script code (an inline expression).</summary>
	public interface IHtmlAttribute : IXmlAttribute
	{
		IExpression InlineExpression { get; }
		DotNetLanguageType ScriptLanguage { get; }
	}
	public interface IHtmlAttributeCollection : ICollection
	{
		IHtmlAttribute this[int index] { get; }
	}
	/// <summary>A &lt;script&gt; element; CodeRange is the range of the code between its tags.</summary>
	public interface IHtmlScriptDefinition : IHtmlElement
	{
		DotNetLanguageType Language { get; }
		string ScriptText { get; }
		SourceRange CodeRange { get; }
	}
	/// <summary>A &lt;style&gt; element; TextRange is the range of the style text between its tags.</summary>
	public interface IHtmlStyleDefinition : IHtmlElement
	{
		string StyleText { get; }
		TextRange TextRange { get; }
	}
	/// <summary>An ASP.NET directive: &lt;%@ Page ... %&gt;.</summary>
	public interface IAspDirective : IHtmlElement
	{
	}
	/// <summary>Code embedded in an ASP.NET page: &lt;% ... %&gt;, or Razor's @...</summary>
	public interface IAspCodeEmbedding : IHtmlElement
	{
	}

	/// <summary>A Visual Basic XML literal.</summary>
	public interface IXmlExpression : IExpression
	{
	}
	/// <summary>Visual Basic's XML axis member access to elements: x.&lt;name&gt;, x...&lt;name&gt;.</summary>
	public interface IXmlElementReferenceExpression : IElementReferenceExpression
	{
	}
	/// <summary>Visual Basic's XML axis member access to an attribute: x.@name.</summary>
	public interface IXmlAttributeReferenceExpression : IElementReferenceExpression
	{
	}
	/// <summary>Visual Basic's GetXmlNamespace(prefix) operator.</summary>
	public interface IGetXmlNamespaceOperator : IMethodCallExpression
	{
	}
	/// <summary>A XAML markup extension: {Source arg, Name=value}; Source names the extension's type.</summary>
	public interface IMarkupExtensionExpression : IExpression, IWithSource, IWithArguments
	{
		IExpression Qualifier { get; }
		IExpressionCollection Arguments { get; }
		IExpressionCollection Initializers { get; }
	}
	/// <summary>Visual Basic's Imports &lt;xmlns:prefix="namespace"&gt;: Name is the prefix.</summary>
	public interface IXmlNamespaceReference : INamespaceReference
	{
		string NamespaceName { get; }
	}
	/// <summary>The parser that reads XML documentation comments; registered with ParserServices.</summary>
	public interface IXmlDocParser
	{
		/// <summary>
		/// Reads the XML of a doc comment whose text (each line starting with linePrefix, such as
		/// "///" or "'''") starts in its document at startLine, startOffset.
		/// </summary>
		XmlDocComment ParseXmlDocComment(string commentText, string linePrefix, int startLine, int startOffset);
	}
}
