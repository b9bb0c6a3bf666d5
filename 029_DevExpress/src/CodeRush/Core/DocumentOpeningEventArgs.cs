/*
 * Declares two opening callbacks: one takes an arguments object, and the other takes a path and a
 * read-only flag.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentOpeningEventHandler Event Arguments
	public delegate void DocumentOpeningEventHandler(DocumentOpeningEventArgs ea);
	#endregion
	#region DocumentOpeningHandler
	public delegate void DocumentOpeningHandler(string documentPath, bool readOnly);
	#endregion
}
