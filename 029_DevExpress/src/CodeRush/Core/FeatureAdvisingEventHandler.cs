/*
 * Declares a callback that receives the feature-advising arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region FeatureAdvisingEventHandler Event Arguments
	public delegate void FeatureAdvisingEventHandler(FeatureAdvisingEventArgs ea);
	#endregion
}
