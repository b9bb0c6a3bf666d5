namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// The colouring categories of the Visual Basic tokens that Roslyn's Visual Basic scanner reads
	/// (TokenCategoryHelperFactory's Visual Basic helper), for one release: a word that release
	/// doesn't reserve (NameOf before Visual Basic 14) is an identifier.
	/// </summary>
	public static class VBTokensHelper
	{
		static readonly ITokenCategoryHelper _Helper = TokenCategoryHelperFactory.CreateHelper(ParserLanguageID.VisualBasic);

		/// <summary>The tokens of the text, with its comments and directives, in text order.</summary>
		public static TokenCollection GetTokens(string text)
		{
			return _Helper.GetTokens(text);
		}
		/// <summary>"Keyword", "Operator", "String", "Number", "Comment", "Preprocessor Keyword", "Identifier" or "Text".</summary>
		public static string GetTokenCategory(Token token, ParserVersion version)
		{
			string category = _Helper.GetTokenCategory(token);
			if (category == "Keyword" && !VBTokensBase.IsKeyword(token.Value, version))
				return "Identifier";
			return category;
		}
	}
}
