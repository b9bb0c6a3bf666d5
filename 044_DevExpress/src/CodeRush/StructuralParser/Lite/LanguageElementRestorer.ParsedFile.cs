namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class LanguageElementRestorer
	{
		/// <summary>
		/// The parsed tree of a file: a lite element names its project's disk file, which holds no
		/// tree of its own, so the project's parsed copy of it is taken (parsed on demand when none is alive).
		/// </summary>
		static LanguageElement GetParsedFile(object file)
		{
			SourceFile sourceFile = file as SourceFile;
			return sourceFile == null ? file as LanguageElement : sourceFile.ParsedTree;
		}
	}
}
