/*
 * Handler for events carrying ShowHelpEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void ShowHelpEventHandler(ShowHelpEventArgs ea);
}
