/*
 * An undo manager that also exposes the text buffer it belongs to.
 */
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.ZenmeRix.Undo {
	public interface ITextBufferUndoManager : IUndoManager {
		ITextBuffer TextBuffer { get; }
	}
}
