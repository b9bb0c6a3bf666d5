/*
 * Declares a callback that receives the same arguments type as the after-parse callback.
 */
namespace DevExpress.CodeRush.Core {
	#region AfterPreprocessMacroEventHandler Event Arguments
	public delegate void AfterPreprocessMacroEventHandler(AfterParseEventArgs ea);
	#endregion
}
