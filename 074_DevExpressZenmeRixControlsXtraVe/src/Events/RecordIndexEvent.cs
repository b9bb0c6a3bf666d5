/*
 * Declares the handler signature for events carrying RecordIndexEventArgs.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void RecordIndexEventHandler(object sender, RecordIndexEventArgs e);
}
