/*
 * Declares a callback that receives the arguments for checking expression-preview availability.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckExpressionPreviewAvailabilityEventHandler Event Arguments
	public delegate void CheckExpressionPreviewAvailabilityEventHandler(CheckExpressionPreviewAvailabilityEventArgs ea);
	#endregion
}
