/*
 * Declares a callback that receives the document-extension-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentExtensionChangedHandler Event Arguments
	public delegate void DocumentExtensionChangedHandler(DocumentExtensionChangedEventArgs ea);
	#endregion
}
