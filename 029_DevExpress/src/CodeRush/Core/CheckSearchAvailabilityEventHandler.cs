/*
 * Declares a callback, given a sender and arguments, for checking search availability.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckSearchAvailabilityEventHandler Event Arguments
	public delegate void CheckSearchAvailabilityEventHandler(object sender, CheckSearchAvailabilityEventArgs ea);
	#endregion
}
