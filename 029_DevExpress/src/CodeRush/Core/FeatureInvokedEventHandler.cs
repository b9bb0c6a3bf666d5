/*
 * Declares a callback that receives the feature-invoked arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region FeatureInvokedEventHandler Event Arguments
	public delegate void FeatureInvokedEventHandler(FeatureInvokedEventArgs ea);
	#endregion
}
