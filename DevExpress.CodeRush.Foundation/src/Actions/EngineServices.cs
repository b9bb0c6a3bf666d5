using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Shortcuts;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>The engine's shortcuts: the key bindings of its commands, and when they change.</summary>
	public interface IKeyboardServices : IService {
		event EventHandler Updated;
		IEnumerable<ICommandKeyBinding> GetBindings(Func<ICommandKeyBinding, bool> predicate);
		bool HasEnabledBinding(string command);
	}

	/// <summary>The engine's version, as the static CodeRush.Version hands it out.</summary>
	public interface IVersionServices : IService {
	}
}
