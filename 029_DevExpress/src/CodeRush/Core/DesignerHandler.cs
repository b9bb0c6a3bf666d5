/*
 * Declares a callback given an EnvDTE window and its designer host.
 */
namespace DevExpress.CodeRush.Core {
	#region DesignerHandler
	public delegate void DesignerHandler(EnvDTE.Window window, System.ComponentModel.Design.IDesignerHost designerHost);
	#endregion
}
