/*
 * Declares a callback that receives the arguments for a command that has executed.
 */
namespace DevExpress.CodeRush.Core {
	#region CommandExecutedEventHandler Event Arguments
	public delegate void CommandExecutedEventHandler(CommandExecutedEventArgs ea);
	#endregion
}
