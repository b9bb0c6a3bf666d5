using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// How a code generator lays out the code it writes: the language, the indent, the brace
	/// settings of the IDE and the formatting rules (spacing, line breaks, blank lines).
	/// </summary>
	public class CodeGenOptions
	{
		static readonly CodeGenOptions _Default = new CodeGenOptions();

		public CodeGenOptions()
			: this(null, ParserLanguageID.None)
		{
		}
		public CodeGenOptions(ParserLanguageID languageID)
			: this(null, languageID)
		{
		}
		public CodeGenOptions(BraceSettings braceSettings, ParserLanguageID languageID)
		{
			BraceSettings = braceSettings ?? new DefaultBraceSettings();
			LanguageID = languageID;
			IndentString = "\t";
			General = new GeneralFormattingOptions();
			BlankLines = new BlankLineOptions();
			LineBreaks = new LineBreakOptions();
			Spacing = new SpacingOptions();
		}

		/// <summary>The options of a generator that is given none.</summary>
		public static CodeGenOptions Default { get { return _Default; } }

		public ParserLanguageID LanguageID { get; private set; }
		public BraceSettings BraceSettings { get; private set; }
		/// <summary>The text of one indent level.</summary>
		public string IndentString { get; set; }
		public GeneralFormattingOptions General { get; private set; }
		public BlankLineOptions BlankLines { get; private set; }
		public LineBreakOptions LineBreaks { get; private set; }
		public SpacingOptions Spacing { get; private set; }
	}
}
