using DevExpress.CodeRush.StructuralParser;

namespace CR_DecompilerUI {
	/// <summary>A token the formatter makes by joining tokens of the parsed code (a minus sign and the identifier after it).</summary>
	class FormattingToken : CategorizedToken {
		public FormattingToken(ParserLanguageID language) {
			Language = language;
		}
	}
}
