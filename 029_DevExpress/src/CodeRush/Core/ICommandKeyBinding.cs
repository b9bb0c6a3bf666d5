/*
 * Defines a binding of keys or a mouse action to a command with parameters. The binding can be
 * executed, and it exposes two shortcut slots, display text for the shortcut and the command, the
 * Visual Studio binding name, and the state of the Shift, Alt and Ctrl modifiers.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public interface ICommandKeyBinding {
		// Methods
		bool Execute();

		// Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		#pragma warning disable 1591
		bool Enabled { get; }
		#pragma warning restore 1591
		IShortcut Key1 { get; }
		IShortcut Key2 { get; }
		string Command { get; }
		string Parameters { get; }
		string Comments { get; }
		string MouseBindingName { get; }
		string DisplayShortcut { get; }
		string VisualStudioBindingName { get; }
		string DisplayCommand { get; }
		string KeyName { get; }
		bool ShiftKeyDown { get; }
		bool AltKeyDown { get; }
		bool CtrlKeyDown { get; }
	}
}
