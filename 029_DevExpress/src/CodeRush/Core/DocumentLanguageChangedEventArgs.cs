/*
 * Declares a callback that receives the document-language-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentLanguageChangedHandler Event Arguments
	public delegate void DocumentLanguageChangedHandler(DocumentLanguageChangedEventArgs ea);
	#endregion
}
