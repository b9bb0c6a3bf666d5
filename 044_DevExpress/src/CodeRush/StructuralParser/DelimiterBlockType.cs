namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>How the body of a block is delimited.</summary>
	public enum DelimiterBlockType
	{
		/// <summary>No body, or a body with no delimiters of its own.</summary>
		None,
		/// <summary>Braces: { ... }.</summary>
		Brace,
		/// <summary>A body of one statement on the line of its header, with no delimiters.</summary>
		SingleLine,
		/// <summary>A closing statement ends the body (End If, End Sub).</summary>
		BlockTerminator,
		/// <summary>A markup tag and its closing tag.</summary>
		Tag,
		/// <summary>The body is a statement.</summary>
		Statement,
		/// <summary>The same as Brace: the body is closed by a delimiter (}).</summary>
		BlockDelimiter = Brace,
		/// <summary>The same as Brace: one delimiter opens the body and one closes it.</summary>
		SingleDelimited = Brace,
		/// <summary>The same as Brace: a block whose opening and closing delimiters are both written (method contracts' name).</summary>
		Complete = Brace
	}
}
