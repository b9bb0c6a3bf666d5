namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Where formatting stands with respect to an element's tokens: right after the token that opens it
	/// (before its first child), after its last token (what ends it), or among its other tokens. Organize Members
	/// casts a position to where the comments cut there go back (its PositionTo): after the start before the
	/// first child (1), after the end (3).
	/// </summary>
	public enum TokenPosition
	{
		AfterStart = 1,
		BetweenTokens = 2,
		BeforeEnd = 3
	}
}
