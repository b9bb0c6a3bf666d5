using DevExpress.CodeRush.VisualStudio;

namespace DevExpress.CodeRush.Foundation.Actions {
	public static class ActionServicesExt {
		/// <summary>Runs a command by name: the engine's action of that name where there is one, else the IDE's command ("Edit.FormatSelection").</summary>
		public static void ExecuteCommand(this IActionServices actions, string commandName) {
			IExecutableAction action = actions?.Get(commandName);
			if (action != null)
				action.DoExecute(new ActionExecuteInfo());
			else
				VSServices.Instance?.ExecuteCommand(commandName);
		}
	}
}
