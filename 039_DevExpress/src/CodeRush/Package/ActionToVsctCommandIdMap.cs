using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.About;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.VisualStudio.Commands;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// The actions whose commands the package's command table (its menu resource) declares with
	/// fixed ids, in the package's command sets; other actions get named commands.
	/// </summary>
	public class ActionToVsctCommandIdMap {
		/// <summary>The command table: action name, command id.</summary>
		static readonly Dictionary<string, uint> commandTable = new Dictionary<string, uint> {
			{ ShowAboutDialogAction.Name, 0x0100 }
		};

		readonly IVisualStudioCommandRegistration registration;

		public ActionToVsctCommandIdMap(IVisualStudioCommandRegistration registration) {
			this.registration = registration;
		}

		public static void FillMap(Dictionary<string, uint> map) {
			foreach (KeyValuePair<string, uint> command in commandTable)
				map[command.Key] = command.Value;
		}

		/// <summary>The id of the action's command in the registration's command set; null when the table has none.</summary>
		public uint? GetCommandId(IAction action) {
			if (registration == null || action == null || action.ActionName == null)
				return null;
			uint id;
			if (commandTable.TryGetValue(action.ActionName, out id))
				return id;
			return null;
		}
	}
}
