/*
 * Declares a callback that receives the loaded arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region ZenmeRixLoadedEventHandler Event Arguments
	public delegate void ZenmeRixLoadedEventHandler(ZenmeRixLoadedEventArgs ea);
	#endregion
}
