/*
 * Enumerable registry of text buffers, which can be reached by index, by full name, as the active
 * buffer, from a TextDocument, or by opening a file name. It also creates compound actions that
 * span several files, optionally with a saved selection, or with a top line, a selection range and
 * a file name.
 */
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers {
	public partial interface ITextBufferService : IEnumerable {
		ITextBuffer FromTextDocument(TextDocument document);
		ITextBuffer Open(string fileName);
		ICompoundAction NewMultiFileCompoundAction(string description);
		ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection);
		ICompoundAction NewMultiFileCompoundAction(string description, int topLine, SourceRange selection);
		ICompoundAction NewMultiFileCompoundAction(string description, int topLine, SourceRange selection, string fileName);
		ITextBuffer Active { get; }
		int Count { get; }
		ITextBuffer this[int index] { get; }
		ITextBuffer this[string fullName] { get; }
	}
}
