using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	//-------------------------------------------------------------------------------------
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BeforeCommandExecuteEventArgs : CommandExecutingEventArgs {
		//-------------------------------------------------------------------------------------
		internal BeforeCommandExecuteEventArgs(string commandGroup, int commandID, object customIn, object customOut, bool cancelDefault) : base(commandGroup, commandID, customIn, customOut, cancelDefault) {
		}
	}
}
