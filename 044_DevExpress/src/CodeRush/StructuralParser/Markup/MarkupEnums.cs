namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The kind of a node of an XML document type declaration (DTD), as the XML parser builds it.</summary>
	public enum XmlNodeType : byte
	{
		None,
		AttributeDeclaration,
		AttributeListDeclaration,
		CharReference,
		CharacterData,
		ExternalIDLink,
		NewExternalPublicLink,
		XmlAnyContentSpec,
		XmlChildrenContentSpec,
		XmlEmptyContentSpec,
		XmlMixedContentSpec,
		XmlName,
		XmlNamedContentParticle,
		XmlChoiceContentParticle,
		XmlSequenceContentParticle
	}

	/// <summary>
	/// The kind of a simple CSS selector. Some kinds go by two names (Class and ClassName, Hash
	/// and Id, Element and Name); Overall, AnyType and Unknown stand for "any kind" in filters.
	/// </summary>
	public enum CssSelectorType : byte
	{
		None,
		/// <summary>A tag name: <c>div</c>, or <c>*</c>.</summary>
		Element,
		/// <summary>A class: <c>.name</c>.</summary>
		Class,
		/// <summary>An id: <c>#name</c>.</summary>
		Hash,
		/// <summary>A tag with a class: <c>div.name</c>.</summary>
		TagAndClass,
		Overall,
		Name = Element,
		ClassName = Class,
		Id = Hash,
		AnyType = Overall,
		Unknown = Overall
	}

	/// <summary>The pseudo-class or pseudo-element after a colon in a CSS selector.</summary>
	public enum CssPseudoClassType : byte
	{
		Unknown,
		Link,
		Visited,
		Hover,
		Active,
		Focus,
		FirstChild,
		Lang,
		FirstLine,
		FirstLetter,
		Before,
		After
	}

	/// <summary>The unit after a CSS number.</summary>
	public enum CssMeasureUnit : byte
	{
		None,
		Percents,
		px,
		em,
		ex,
		@in,
		cm,
		mm,
		pt,
		pc,
		deg,
		rad,
		grad,
		ms,
		s,
		Hz,
		kHz
	}

	/// <summary>How a CSS attribute selector compares: [a], [a=v], [a~=v], [a|=v], [a^=v], [a$=v], [a*=v].</summary>
	public enum AttributeSelectorEqualityType : byte
	{
		None,
		Equals,
		Includes,
		DashMatch,
		PrefixMatch,
		SuffixMatch,
		SubstringMatch
	}

	/// <summary>What separates a CSS term from the term before it: a space (None), a comma or a slash.</summary>
	public enum ExpressionDelimiter : byte
	{
		None,
		Comma,
		Slash
	}

	/// <summary>The unary sign written before a CSS term.</summary>
	public enum PrecedingSign : byte
	{
		None,
		Plus,
		Minus
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Which HTML comment tag a style sheet holds: &lt;!-- (Open) or --&gt; (Close).</summary>
	public enum CssCommentTagKind : byte
	{
		Open,
		Close
	}
}
