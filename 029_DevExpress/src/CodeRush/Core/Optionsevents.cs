/*
 * Options page callbacks: activated, closed and deactivated pass plain EventArgs, while changed
 * passes OptionsChangedEventArgs.
 */
namespace DevExpress.CodeRush.Core{
	public delegate void OptionsActivatedEventHandler(System.EventArgs ea);
	public delegate void OptionsChangedEventHandler(OptionsChangedEventArgs ea);
	public delegate void OptionsClosedEventHandler(System.EventArgs ea);
	public delegate void OptionsDeactivatedEventHandler(System.EventArgs ea);
}
