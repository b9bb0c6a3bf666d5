using System.Collections.Generic;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>The engine's actions: listed, and found by name.</summary>
	public interface IActionServices : IService, IEnumerable<IExecutableAction> {
		IExecutableAction Get(string actionName);
		IExecutableAction[] GetRegisteredActions();
	}
}
