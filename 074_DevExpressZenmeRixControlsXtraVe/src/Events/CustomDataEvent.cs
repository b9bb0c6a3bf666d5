/*
 * Declares the handler signature for events carrying CustomDataEventArgs.
 */
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomDataEventHandler(object sender, CustomDataEventArgs e);
}
