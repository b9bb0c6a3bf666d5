/*
 * Delegates for creating vector data and reading text between two lines.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public delegate IDuplicateCodeVectorData DuplicateCodeVectorDataFunction();
	public delegate string GetLinesFunction(int startLine, int endLine);
}
