using DevExpress.CodeRush.Foundation.Parameters;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>What the engine can run: by name, asked first whether it is available.</summary>
	public interface IExecutableAction {
		string ActionName { get; }
		bool GetAvailability(string parameters);
		void DoExecute(ActionExecuteInfo info);
		void DoQueryStatus(ActionQueryStatusInfo info);
	}

	/// <summary>
	/// An action of the engine (Export(typeof(IAction))): what the command services register as an
	/// IDE command and bind to shortcuts.
	/// </summary>
	public interface IAction : IExecutableAction {
		string ButtonText { get; }
		string Description { get; }
		bool Register { get; }
		bool RegisterInHost { get; }
		bool SyncHostShortcut { get; }
		bool AllowHostCustomizeShortcut { get; }
		/// <summary>The command name's prefix; null for the engine's default ("CodeRush").</summary>
		string CommandPrefix { get; }
		/// <summary>The IDE's command id, once registered there.</summary>
		uint HostID { get; set; }
		bool Registered { get; set; }
		ParameterCollection Parameters { get; }
	}
}
