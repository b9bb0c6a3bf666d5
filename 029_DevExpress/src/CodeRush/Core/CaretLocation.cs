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
		Unknown
	}
	#endregion
}
