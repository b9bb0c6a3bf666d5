using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Shortcuts {
	/// <summary>The key bindings of the engine's commands, by command name.</summary>
	public interface IShortcutsServices {
		IEnumerable<IShortcutBinding> GetBindings(string command);
	}

	/// <summary>A command's binding as the user sees it.</summary>
	public interface IShortcutBinding {
		/// <summary>The keys ("Ctrl+Shift+A").</summary>
		string KeyName { get; }
	}
}
