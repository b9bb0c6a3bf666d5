/*
 * Declares a callback that receives an EnvDTE document.
 */
namespace DevExpress.CodeRush.Core {
	#region DocumentHandler
	public delegate void DocumentHandler(EnvDTE.Document document);
	#endregion
}
