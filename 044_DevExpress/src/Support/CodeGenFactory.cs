namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Creates the code generator of a language, by its id or by its name ("CSharp", "Basic", ...),
	/// through LanguageUtils.
	/// </summary>
	public static class CodeGenFactory
	{
		/// <summary>A new code generator of the language, or null for a language without one here.</summary>
		public static CodeGen CreateCodeGen(ParserLanguageID languageID)
		{
			LanguageUtils utils = LanguageUtils.Create(languageID);
			return utils == null ? null : utils.CreateCodeGen();
		}
		public static CodeGen CreateCodeGen(string language)
		{
			return CreateCodeGen(ParserLanguage.FromString(language));
		}
	}
}
