/*
 * Declares a callback that receives the IDE mode that was in effect before the change.
 */
namespace DevExpress.CodeRush.Core {
	#region DTEModeChangedHandler
	public delegate void DTEModeChangedHandler(EnvDTE.vsIDEMode lastMode);
	#endregion
}
