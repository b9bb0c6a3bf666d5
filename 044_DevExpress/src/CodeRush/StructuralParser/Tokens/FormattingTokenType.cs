namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The tokens of an element whose following formatting (spaces, line breaks, comments, directives) the element keeps.</summary>
	public enum FormattingTokenType
	{
		/// <summary>The element's name, or a type's name.</summary>
		Ident,
		Comma,
		/// <summary>The opening brace of a body ({).</summary>
		OpenBrace,
		Internal,
		Private,
		/// <summary>The = of an initializer.</summary>
		Assign,
		/// <summary>The formatting in front of the element's first token.</summary>
		LeadingWhiteSpace,
		/// <summary>The formatting of a piece of code kept as text (a snippet), after its last token.</summary>
		PhysicalCode,
		/// <summary>The element's last token (its closing brace or semicolon), after which the formatting that ends it stands.</summary>
		End,
		/// <summary>The parentheses of an attribute section, or an enum item's last detail: the formatting after the item.</summary>
		AttributeParens,
		/// <summary>The token that starts an element's body, or the element's first token where it has no body.</summary>
		StartOrBodyToken,
		/// <summary>The opening brace, as the Organize Members rule names it.</summary>
		LeftCurly = OpenBrace
	}
}
