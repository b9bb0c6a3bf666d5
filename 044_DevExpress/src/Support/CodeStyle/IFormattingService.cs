namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>
	/// Formats source by the user's formatting rules.
	/// </summary>
	public interface IFormattingService {
		/// <summary>
		/// Formats the range of the file; false when nothing could be formatted.
		/// </summary>
		bool Format(SourceFile file, SourceRange range);
		/// <summary>
		/// Changes the language's formatting rules for a while: the changed rules take their old
		/// values back when the changer is disposed.
		/// </summary>
		IRuleChanger GetRuleChanger(ParserLanguageID language);
		/// <summary>The language's formatting rules, with the user's values.</summary>
		FormattingRuleCollection GetRules(ParserLanguageID languageId);
		/// <summary>The language's formatting rules, with the user's values.</summary>
		FormattingRuleCollection this[ParserLanguageID languageId] { get; }
		/// <summary>Writes the language's rule values to the options storage.</summary>
		void Save(ParserLanguageID languageId);
	}
}
