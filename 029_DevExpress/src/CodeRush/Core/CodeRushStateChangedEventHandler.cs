/*
 * Declares a callback that receives the state-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CodeRushStateChangedEventHandler Event Arguments
	public delegate void CodeRushStateChangedEventHandler(CodeRushStateChangedEventArgs ea);
	#endregion
}
