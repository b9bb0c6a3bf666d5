/*
 * Declares the handler signature for events carrying CustomPropertyDescriptorsEventArgs.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomPropertyDescriptorsEventHandler(object sender, CustomPropertyDescriptorsEventArgs e);
}
