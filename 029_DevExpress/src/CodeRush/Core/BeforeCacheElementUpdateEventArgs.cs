/*
 * Declares the before-update callback, whose arguments type it shares with the after-update
 * callback.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeCacheElementUpdateEventHandler Event Arguments
	public delegate void BeforeCacheElementUpdateEventHandler(CacheElementUpdateEventArgs ea);
	#endregion
}
