using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Maps the language names the language services and projects use ("CSharp", "Basic", ...) to
	/// ParserLanguageID and back.
	/// </summary>
	public static class ParserLanguage
	{
		static readonly string[] Names = { "CSharp", "Basic", "C/C++", "JavaScript", "XAML", "XML", "F#", "HTML", "CSS" };
		static readonly ParserLanguageID[] IDs = { ParserLanguageID.CSharp, ParserLanguageID.VisualBasic, ParserLanguageID.C_Cpp, ParserLanguageID.JavaScript, ParserLanguageID.Xaml, ParserLanguageID.Xml, ParserLanguageID.FSharp, ParserLanguageID.Html, ParserLanguageID.Css };

		/// <summary>The ID of the language of files with the extension (".xaml" or "xaml"); Unknown for one no parser here reads.</summary>
		public static ParserLanguageID FromFileExtension(string extension)
		{
			LanguageUtils language = string.IsNullOrEmpty(extension) ? null : LanguageUtils.Create(extension);
			return language == null ? ParserLanguageID.Unknown : language.LanguageID;
		}
		/// <summary>The ID of a language name, ignoring case; None for an empty name, Unknown for one not known.</summary>
		public static ParserLanguageID FromString(string language)
		{
			if (string.IsNullOrEmpty(language))
				return ParserLanguageID.None;
			for (int i = 0; i < Names.Length; i++)
				if (string.Equals(Names[i], language, StringComparison.OrdinalIgnoreCase))
					return IDs[i];
			return ParserLanguageID.Unknown;
		}
		/// <summary>The language name of an ID; empty for an ID with no name.</summary>
		public static string ToString(ParserLanguageID language)
		{
			int index = Array.IndexOf(IDs, language);
			return index < 0 ? string.Empty : Names[index];
		}
	}
}
