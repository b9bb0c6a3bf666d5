namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A file node read by a parser outside any project (107's C++ include files, <c>ParsedFile</c>):
	/// the types under it are declared in source, though they belong to no project (106's type searcher).
	/// </summary>
	public interface IParsedFile : ISourceFile
	{
	}
}
