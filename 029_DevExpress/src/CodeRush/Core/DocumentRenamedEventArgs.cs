/*
 * Declares a callback that receives the document-renamed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentRenamedEventHandler Event Arguments
	public delegate void DocumentRenamedEventHandler(DocumentRenamedEventArgs ea);
	#endregion
}
