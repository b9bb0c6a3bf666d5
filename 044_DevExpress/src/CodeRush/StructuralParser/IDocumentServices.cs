/*
 * Declares lookups from a file name to an IDocument and from a path to its text.
 */
namespace DevExpress.CodeRush.StructuralParser {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IDocumentServices {
		IDocument GetIDocumentImplementor(string fileName);
		string GetText(string filePath);
		string GetText(string filePath, bool useDTE);
	}
}
