/*
 * Declares a parameterless query returning bool, which AsyncAvailabilityEventArgs.IsAborted calls
 * to learn whether to stop.
 */
namespace DevExpress.CodeRush.Core {
	#region AsyncAvailabilityCheckAbortedHandler
	public delegate bool AsyncAvailabilityCheckAbortedHandler();
	#endregion
}
