/*
 * Lists load states numbered explicitly, from Unloaded at zero to Unloading at three.
 */
namespace DevExpress.CodeRush.Core {
	#region ZenmeRixLoadState Enumeration
	public enum ZenmeRixLoadState {
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
		Unloading = 3
	}
	#endregion
}
