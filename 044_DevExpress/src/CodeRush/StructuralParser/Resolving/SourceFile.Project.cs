namespace DevExpress.CodeRush.StructuralParser
{
	// The source file's members that go through its project's file manager, the language
	// service and the source model helpers.
	public partial class SourceFile
	{
		/// <summary>Parses text of the given language into a new file, or null when no parser serves the language.</summary>
		public static SourceFile Parse(string content, string language)
		{
			if (!ParserServices.HasLanguageService)
				return null;
			ParserBase parser = ParserServices.LanguageService.GetParserFromLanguageID(language);
			if (parser == null)
				return null;
			return parser.ParseString(content) as SourceFile;
		}

		/// <summary>The tree parsed for this proxy by its project's file manager; null when the file has no project or can't be parsed.</summary>
		public SourceFile GetParsedFile(ParsingMode mode)
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null)
				return null;
			return project.DiskFilesManager.GetParsedFile(this, mode, true) as SourceFile;
		}
		/// <summary>Marks the file's symbols in its project as out of date.</summary>
		public void InvalidateProjectSymbols()
		{
			ProjectElement project = Project as ProjectElement;
			if (project != null)
				project.InvalidateProjectSymbols(this);
		}
		public bool IsAspFile { get { return SourceModelUtils.IsAspxFile(this); } }
	}
}
