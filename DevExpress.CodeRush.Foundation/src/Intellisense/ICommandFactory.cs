using System;

namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>Turns the editor's keys and commands into keyboard commands for the pop-up that listens to ExecuteKeyboardCommand; a listener that takes one sets Handled.</summary>
	public interface ICommandFactory {
		event EventHandler<KeyboardCommandEventArgs> ExecuteKeyboardCommand;
	}
}
