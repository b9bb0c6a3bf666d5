/*
 * Exposes a document's cookie and its current counts of read and edit locks.
 */
namespace DevExpress.ZenmeRix.TextBuffers {
	public interface IDocumentInfo {
		int DocCookie { get; }
		int ReadLocks { get; }
		int EditLocks { get; }
	}
}
