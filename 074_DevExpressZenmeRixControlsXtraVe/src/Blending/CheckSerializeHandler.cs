/*
 * Declares the event handler signature taking a sender and CheckSerializeEventArgs.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Blending {
	public delegate void CheckSerializeEventHandler(object sender, CheckSerializeEventArgs e);
}
