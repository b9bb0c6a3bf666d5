namespace DevExpress.CodeRush.StructuralParser
{
	public partial class FileSourceRange
	{
		/// <summary>A range in an element's file as the element names it (its FirstFile); the file is the source file it is.</summary>
		public FileSourceRange(ISourceFile file, SourceRange range)
			: this(file as SourceFile, range)
		{
		}
	}
}
