/*
 * Declares a callback, given a sender and arguments, for checking whether a completion provider is
 * available.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckCompletionProviderAvailabilityEventHandler Event Arguments
	public delegate void CheckCompletionProviderAvailabilityEventHandler(object sender, CheckCompletionProviderAvailabilityEventArgs ea);
	#endregion
}
