using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	#region AfterExecuteEventHandler Event Arguments
	/// <summary>
	/// Obsolete and hidden; new code should use CommandExecutedEventHandler.
	/// </summary>
	[Obsolete("Use CommandExecutedEventHandler event")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void AfterExecuteEventHandler(AfterCommandExecuteEventArgs ea);
	#endregion

	/// <summary>
	/// The older form of CommandExecutedEventArgs, raised with the same values right after it.
	/// </summary>
	[Obsolete("Use CommandExecutedEventArgs")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AfterCommandExecuteEventArgs : CommandExecutedEventArgs {
		internal AfterCommandExecuteEventArgs(string commandGroup, int commandID, object customIn, object customOut)
			: base(commandGroup, commandID, customIn, customOut) {
		}
	}
}
