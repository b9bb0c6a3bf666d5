/*
 * Declares a handler that returns expansion text for a range, given the parsed file and its
 * TextDocument.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetMacroExpansionEventHandler(StructuralParser.SourceFile file, TextDocument document, StructuralParser.SourceRange range);
}
#pragma warning restore 1591
