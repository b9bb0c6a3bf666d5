using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Creates the parser of a language by its id (through LanguageUtils), set to read the syntax of
	/// the release a ParserVersion names where the language has more than one.
	/// </summary>
	public static class ParserFactory
	{
		/// <summary>A new parser of the language, or null for a language without a parser here.</summary>
		public static ParserBase CreateParser(ParserLanguageID languageID)
		{
			LanguageUtils utils = LanguageUtils.Create(languageID);
			return utils == null ? null : utils.CreateParser();
		}
		public static ParserBase CreateParser(ParserLanguageID languageID, ParserVersion version)
		{
			ParserBase parser = CreateParser(languageID);
			VB.VB90Parser vbParser = parser as VB.VB90Parser;
			if (vbParser != null)
				vbParser.VsVersion = version;
			return parser;
		}
	}
}
