/*
 * Declares the after-update callback, whose arguments type it shares with the before-update
 * callback.
 */
namespace DevExpress.CodeRush.Core {
	#region AfterCacheElementUpdateEventHandler Event Arguments
	public delegate void AfterCacheElementUpdateEventHandler(CacheElementUpdateEventArgs ea);
	#endregion
}
