/*
 * Declares a callback that receives the text-command execute arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region ExecuteEventHandler Event Arguments
	public delegate void ExecuteEventHandler(ExecuteTextCommandEventArgs ea);
	#endregion
}
