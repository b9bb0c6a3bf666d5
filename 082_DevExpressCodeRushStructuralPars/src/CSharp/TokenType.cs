namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The C# scanner's token numbers below the keywords (TokensHelper numbers identifiers 1, the
	/// keywords from 8, then the operators): the end of the text and the literals.
	/// </summary>
	public static class TokenType
	{
		public const int EOF = 0;
		public const int Identifier = TokensHelper.Identifier;
		public const int IntegerLiteral = 2;
		public const int RealLiteral = 3;
		public const int CharLiteral = 4;
		public const int StringLiteral = 5;
		/// <summary>A character that is no C# token.</summary>
		public const int Unknown = 7;
	}
}
