using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>
	/// Base of the actions a part exports ([ExportAction]): a derived action names itself and
	/// overrides ExecuteAction, and QueryStatus or GetAvailability where its state depends on
	/// the context. Running it assigns the request's parameters for the time it runs and
	/// tracks the run, unless the action opts out.
	/// </summary>
	public abstract class ActionBase : IAction {
		readonly ParameterCollection parameters = new ParameterCollection();

		public abstract string ActionName { get; }
		public virtual string Description {
			get { return string.Empty; }
		}
		public virtual string ButtonText {
			get { return ActionName; }
		}
		public virtual bool Register {
			get { return false; }
		}
		public virtual bool RegisterInHost {
			get { return false; }
		}
		public virtual bool SyncHostShortcut {
			get { return false; }
		}
		public virtual bool AllowHostCustomizeShortcut {
			get { return true; }
		}
		public virtual string CommandPrefix {
			get { return null; }
		}
		public uint HostID { get; set; }
		public bool Registered { get; set; }
		public virtual ParameterCollection Parameters {
			get { return parameters; }
		}

		protected virtual bool CanTrackExecuteActionEvent {
			get { return true; }
		}

		protected abstract void ExecuteAction(ActionExecuteInfo info);

		/// <summary>By default an action is supported and enabled wherever it is asked.</summary>
		protected virtual void QueryStatus(ActionQueryStatusInfo info) {
			info.Flags = ActionQueryStatusFlags.Supported | ActionQueryStatusFlags.Enabled;
		}

		protected virtual void TrackEventDoExecuteAction() {
			EventTracker.Send("Action_" + ActionName);
		}

		/// <summary>Tracks a run of an action that toggles a setting, with the setting's new state.</summary>
		protected void TrackToggleEvent(string name, bool value) {
			EventTracker.Send(string.Format("Action_{0}_{1}", name, value ? "On" : "Off"));
		}

		public virtual bool GetAvailability(string parameters) {
			return true;
		}

		public virtual void DoQueryStatus(ActionQueryStatusInfo info) {
			QueryStatus(info);
		}

		/// <summary>A request for help is not a run: the action's own work is skipped.</summary>
		public virtual void DoExecute(ActionExecuteInfo info) {
			if (info.Option == ActionPromptOption.Help)
				return;
			Parameters.AssignValues(info.Parameters, string.Empty);
			try {
				if (CanTrackExecuteActionEvent)
					TrackEventDoExecuteAction();
				ExecuteAction(info);
			}
			finally {
				Parameters.ClearValues();
			}
		}
	}
}
