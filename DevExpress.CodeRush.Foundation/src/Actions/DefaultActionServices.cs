using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>
	/// The engine's action services: the actions its composition exports, then those registered
	/// in code, each name once (the first wins); names match ignoring case, as the IDE's
	/// command names do.
	/// </summary>
	[Export(typeof(IService))]
	[Export(typeof(IActionServices))]
	public class DefaultActionServices : Service, IActionServices {
		public const string ServiceName = "Actions";

		[ImportMany(typeof(IAction))]
		public IEnumerable<IAction> ExportedActions { get; set; }

		public override string Name {
			get { return ServiceName; }
		}

		public IExecutableAction[] GetRegisteredActions() {
			List<IExecutableAction> result = new List<IExecutableAction>();
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			IEnumerable<IAction> exported = ExportedActions ?? Enumerable.Empty<IAction>();
			foreach (IAction action in exported.Concat(ActionServices.GetInitializedActions()))
				if (!String.IsNullOrEmpty(action.ActionName) && names.Add(action.ActionName))
					result.Add(action);
			return result.ToArray();
		}

		public IExecutableAction Get(string actionName) {
			if (String.IsNullOrEmpty(actionName))
				return null;
			return GetRegisteredActions().FirstOrDefault(a => String.Equals(a.ActionName, actionName, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator<IExecutableAction> GetEnumerator() {
			return ((IEnumerable<IExecutableAction>)GetRegisteredActions()).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
