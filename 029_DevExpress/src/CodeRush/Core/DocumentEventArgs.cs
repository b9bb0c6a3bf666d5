/*
 * Declares a callback that receives the document arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentEventHandler Event Arguments
	public delegate void DocumentEventHandler(DocumentEventArgs ea);
	#endregion
}
