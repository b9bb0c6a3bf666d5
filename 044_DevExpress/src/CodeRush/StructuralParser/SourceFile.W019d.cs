namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>The number of lines the parsed file spans (the project painter sizes a file by it).</summary>
		public int LinesCount { get { return Range.LineCount; } }
	}
}
