/*
 * Declares a callback that receives the document-set-text arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentSetTextEventHandler Event Arguments
	public delegate void DocumentSetTextEventHandler(DocumentSetTextEventArgs ea);
	#endregion
}
