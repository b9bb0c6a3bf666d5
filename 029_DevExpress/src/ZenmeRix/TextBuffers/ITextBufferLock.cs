/*
 * Handle returned by ITextBuffer.AddLock; Release ends it, and TextBuffer names its owner.
 */
namespace DevExpress.ZenmeRix.TextBuffers {
	public interface ITextBufferLock {
		void Release();
		ITextBuffer TextBuffer { get; }
	}
}
