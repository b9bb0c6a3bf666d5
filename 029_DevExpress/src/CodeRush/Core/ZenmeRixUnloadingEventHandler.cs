/*
 * Declares a callback that receives the unloading arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region ZenmeRixUnloadingEventHandler Event Arguments
	public delegate void ZenmeRixUnloadingEventHandler(ZenmeRixUnloadingEventArgs ea);
	#endregion
}
