namespace DevExpress.CodeRush.Core {
	#region CaretLocation Enumeration
	/// <summary>
	/// Unknown is last (10), so an unset field reads as InStringQuotes, not Unknown.
	/// </summary>
	public enum CaretLocation {
		InStringQuotes,
		InCharQuotes,
		InSingleLineComment,
		InDocComment,
		InEmbeddedComment1,
		InEmbeddedComment2,
		InRegionDeclaration,
		InMethod,
		InClass,
		InDirective,
		Unknown,
		// The names the language plug-ins (JavaScript, HTML) and contexts use: in code outside
		// strings and comments, no location of the language's own, inside a quoted attribute that
		// holds server code, and the names of locations listed above.
		Code,
		Default,
		OpenCodeEmbedding,
		String = InStringQuotes,
		Comment = InSingleLineComment,
		BlockComment = InEmbeddedComment1,
		Doc = InDocComment,
		PreProcessorDirective = InDirective
	}
	#endregion
}
