using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element of a CSS style sheet; its Name is the text it stands for (a selector's or property's name, a term's text).</summary>
	public interface ICssElement : IMarkupElement
	{
	}
	public interface ICssElementCollection : ICollection
	{
		ICssElement this[int index] { get; }
	}
	/// <summary>A whole style sheet: rules, directives and comment tags in order.</summary>
	public interface ICssStyleSheet : ICssElement
	{
		ICssElementCollection CssElements { get; }
	}
	/// <summary>A rule: selectors { properties }.</summary>
	public interface ICssStyleRule : ICssElement
	{
		ICssSelectorCollection Selectors { get; }
		ICssPropertyDeclarationCollection Properties { get; }
	}
	/// <summary>A simple selector, or a tag with a class (div.a); a longer one (div.a #b) is a chain whose links are the ChildSelectors.</summary>
	public interface ICssSelector : ICssElement
	{
		CssSelectorType SelectorType { get; }
		ICssSelector Ancestor { get; }
		ICssSelector ChildSelector { get; }
	}
	public interface ICssSelectorCollection : ICollection
	{
		ICssSelector this[int index] { get; }
	}
	/// <summary>[name], [name=value], ...</summary>
	public interface ICssAttributeSelector : ICssSelector
	{
		string Value { get; }
		AttributeSelectorEqualityType EqualityType { get; }
		bool IsStringValue { get; }
	}
	/// <summary>:hover, :first-child, ...</summary>
	public interface ICssPseudoSelector : ICssSelector
	{
		CssPseudoClassType PseudoClassType { get; }
	}
	/// <summary>:lang(en), ...</summary>
	public interface ICssPseudoFunctionSelector : ICssPseudoSelector
	{
		string Param { get; }
	}
	/// <summary>name: values [!important]</summary>
	public interface ICssPropertyDeclaration : ICssElement
	{
		bool IsImportant { get; }
		ICssTermCollection Values { get; }
	}
	public interface ICssPropertyDeclarationCollection : ICollection
	{
		ICssPropertyDeclaration this[int index] { get; }
	}
	/// <summary>@page { properties }</summary>
	public interface ICssPageStyle : ICssElement
	{
		ICssPropertyDeclarationCollection Properties { get; }
	}
	/// <summary>@charset "name";</summary>
	public interface ICssCharsetDeclaration : ICssElement
	{
		string Charset { get; }
	}
	/// <summary>@import url [media types];</summary>
	public interface ICssImportDirective : ICssElement
	{
		string Source { get; }
		IList<string> SupportedMediaTypes { get; }
	}
	/// <summary>@media types { rules }</summary>
	public interface ICssMediaDirective : ICssElement
	{
		IList<string> MediaTypes { get; }
	}
	/// <summary>An HTML comment tag (&lt;!-- or --&gt;) written in a style sheet.</summary>
	public interface ICssCommentTag : ICssElement
	{
		CssCommentTagKind Kind { get; }
	}
	/// <summary>An expression term of a property value, with the delimiter and sign written before it.</summary>
	public interface ICssTerm : ICssElement
	{
		ExpressionDelimiter Delimiter { get; }
		PrecedingSign Sign { get; }
	}
	public interface ICssTermCollection : ICollection
	{
		ICssTerm this[int index] { get; }
	}
	/// <summary>A parenthesized term.</summary>
	public interface ICssExpression : ICssTerm
	{
		ICssTerm PrimitiveValue { get; }
	}
	public interface ICssExpressionCollection : ICollection
	{
		ICssExpression this[int index] { get; }
	}
	/// <summary>name(parameters), as rgb(0, 0, 0).</summary>
	public interface ICssFunctionReference : ICssTerm
	{
		ICssTermCollection Parameters { get; }
	}
	public interface ICssIdentifierReference : ICssTerm
	{
	}
	/// <summary>#rgb or #rrggbb.</summary>
	public interface ICssColorReference : ICssTerm
	{
	}
	public interface ICssStringLiteral : ICssTerm
	{
		string Value { get; }
	}
	/// <summary>url(...)</summary>
	public interface ICssURIReference : ICssTerm
	{
		string URI { get; }
	}
	/// <summary>A number; Value is a decimal (or the number's text where it doesn't read as one).</summary>
	public interface ICssNumberLiteral : ICssTerm
	{
		object Value { get; }
	}
	public interface ICssMeasuredNumber : ICssNumberLiteral
	{
		CssMeasureUnit Unit { get; }
	}
	public interface ICssLengthLiteral : ICssMeasuredNumber
	{
	}
	public interface ICssPercentLiteral : ICssMeasuredNumber
	{
	}
	public interface ICssAngleLiteral : ICssMeasuredNumber
	{
	}
	public interface ICssTimeLiteral : ICssMeasuredNumber
	{
	}
	public interface ICssFrequencyLiteral : ICssMeasuredNumber
	{
	}
}
