using System;
using DevExpress.CodeRush.Foundation.Parameters;

namespace DevExpress.CodeRush.Foundation.Actions {
	public delegate void CommandExecuteEventHandler(ExecuteEventArgs ea);
	public delegate void QueryStatusEventHandler(QueryStatusEventArgs ea);
	public delegate void ShowHelpEventHandler(ShowHelpEventArgs ea);
	public delegate void CheckActionAvailabilityEventHandler(CheckActionAvailabilityEventArgs ea);

	/// <summary>An action's Execute event: the request's values, and whether a handler handled it.</summary>
	public class ExecuteEventArgs : EventArgs {
		public IAction Action { get; private set; }
		public ActionPromptOption PromptOption { get; private set; }
		public object VarIn { get; set; }
		public object VarOut { get; set; }
		public bool Handled { get; set; }

		public void SetValues(IAction action, ActionExecuteInfo info) {
			Action = action;
			PromptOption = info.Option;
			VarIn = info.Input;
			VarOut = info.Output;
			Handled = info.Handled;
		}
	}

	/// <summary>
	/// A status query as an action's handlers see it: its text and flags are the query's own, so
	/// what a handler sets goes back to the host. Setting them marks them dirty, so the action's
	/// defaults don't overwrite what a handler set.
	/// </summary>
	public class QueryStatusEventArgs : EventArgs {
		ActionQueryStatusInfo info = new ActionQueryStatusInfo();

		public IAction Action { get; private set; }
		public ActionQueryStatusOption Option { get { return info.Option; } }
		public bool TextDirty { get; private set; }
		public bool FlagsDirty { get; private set; }
		public string Text {
			get { return info.Text; }
			set {
				info.Text = value;
				TextDirty = true;
			}
		}
		public ActionQueryStatusFlags Flags {
			get { return info.Flags; }
			set {
				info.Flags = value;
				FlagsDirty = true;
			}
		}

		public void SetValues(IAction action, ActionQueryStatusInfo info) {
			Action = action;
			this.info = info;
			TextDirty = false;
			FlagsDirty = false;
		}
	}

	public class ShowHelpEventArgs : EventArgs {
		public IAction Action;
		public object VarIn, VarOut;
		public bool Handled;
	}

	/// <summary>
	/// Asks an action's handlers whether it can run now with the given parameters: they read the
	/// parameters' values and clear Available when it can't.
	/// </summary>
	public class CheckActionAvailabilityEventArgs : EventArgs {
		public CheckActionAvailabilityEventArgs(IAction action) {
			Action = action;
			Available = true;
		}

		public IAction Action { get; set; }
		public bool Available { get; set; }
		public ParameterCollection Parameters {
			get { return Action == null ? null : Action.Parameters; }
		}

		public void SetParameters(string parameters) {
			if (Parameters != null)
				Parameters.AssignValues(parameters, String.Empty);
		}
		public void ClearValues() {
			if (Parameters != null)
				Parameters.ClearValues();
		}
	}
}
