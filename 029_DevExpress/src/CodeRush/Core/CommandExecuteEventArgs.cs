/*
 * Declares a callback that receives ExecuteEventArgs for a command.
 */
namespace DevExpress.CodeRush.Core {
	#region CommandExecuteEventHandler Event Arguments
	public delegate void CommandExecuteEventHandler(ExecuteEventArgs ea);
	#endregion
}
