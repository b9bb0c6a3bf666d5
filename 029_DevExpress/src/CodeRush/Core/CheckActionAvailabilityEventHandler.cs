/*
 * Declares a callback that receives the check-action-availability arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckActionAvailabilityEventHandler Event Arguments
	public delegate void CheckActionAvailabilityEventHandler(CheckActionAvailabilityEventArgs ea);
	#endregion
}
