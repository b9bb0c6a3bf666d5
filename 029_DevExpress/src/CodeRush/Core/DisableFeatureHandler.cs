/*
 * Declares a callback, given a sender and arguments, for disabling a feature.
 */
namespace DevExpress.CodeRush.Core {
	#region DisableFeatureHandler Event Arguments
	public delegate void DisableFeatureHandler(object sender, DisableFeatureEventArgs ea);
	#endregion
}
