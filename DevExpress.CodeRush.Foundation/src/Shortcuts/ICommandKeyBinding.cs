using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Shortcuts {
	/// <summary>A key binding of a command: its keys, whether it is on, and whether the IDE gets it too.</summary>
	public interface ICommandKeyBinding {
		string Command { get; }
		ShortcutBase Key1 { get; }
		ShortcutBase Key2 { get; }
		bool IsCompletelyEnabled { get; }
		bool SyncToVS { get; }
		/// <summary>The keys as the IDE names them ("Ctrl+Shift+A").</summary>
		string VisualStudioBindingName { get; }
	}
}
