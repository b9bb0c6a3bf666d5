using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>
	/// The actions that plug-ins create in code (designer components) rather than export: each
	/// registers itself here once initialized, and the engine's action services list them with
	/// the exported ones.
	/// </summary>
	public static class ActionServices {
		static readonly List<IAction> initializedActions = new List<IAction>();

		public static void RegisterInitializedAction(IAction action) {
			if (action == null)
				throw new ArgumentNullException("action");
			lock (initializedActions)
				if (!initializedActions.Contains(action))
					initializedActions.Add(action);
		}

		internal static IAction[] GetInitializedActions() {
			lock (initializedActions)
				return initializedActions.ToArray();
		}
	}
}
