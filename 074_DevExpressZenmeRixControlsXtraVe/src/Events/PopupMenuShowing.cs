/*
 * Declares the handler signature for events carrying PopupMenuShowingEventArgs.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
