/*
 * Declares a callback that receives the arguments for a command that is executing.
 */
namespace DevExpress.CodeRush.Core {
	#region CommandExecutingEventHandler Event Arguments
	public delegate void CommandExecutingEventHandler(CommandExecutingEventArgs ea);
	#endregion
}
