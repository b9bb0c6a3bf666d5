using System;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>How the host asks an action to run (the IDE's OLECMDEXECOPT, in its order).</summary>
	public enum ActionPromptOption {
		Default,
		PromptUser,
		DoNotPromptUser,
		Help
	}

	/// <summary>Which text the host wants back from a status query (the IDE's OLECMDTEXTF).</summary>
	public enum ActionQueryStatusOption {
		None,
		Name,
		Status
	}

	/// <summary>
	/// An action's state. The first five are the IDE's command flags, bit for bit; Available,
	/// Checked/Toggled and Hidden are their other names. Visible, Disabled, SupportsState,
	/// SupportsChecked and LogicallyEnabled are the engine's own: Disabled and Hidden win over
	/// Enabled and Visible when the state goes to the IDE.
	/// </summary>
	[Flags]
	public enum ActionQueryStatusFlags {
		None = 0,
		Supported = 1,
		Enabled = 2,
		Latched = 4,
		Ninched = 8,
		Invisible = 16,
		Available = Supported,
		Checked = Latched,
		Toggled = Latched,
		Hidden = Invisible,
		Visible = 0x40,
		Disabled = 0x80,
		SupportsState = 0x100,
		SupportsChecked = 0x200,
		LogicallyEnabled = 0x400
	}

	/// <summary>A request to run an action: how, with which parameters, and what it hands back.</summary>
	public class ActionExecuteInfo {
		public ActionPromptOption Option { get; set; }
		/// <summary>The action's parameters as the user bound them: comma-separated values.</summary>
		public string Parameters { get; set; }
		public object Input { get; set; }
		public object Output { get; set; }
		public bool Handled { get; set; }
	}

	/// <summary>A status query: the text and flags the action reports back.</summary>
	public class ActionQueryStatusInfo {
		public ActionQueryStatusOption Option { get; set; }
		public ActionQueryStatusFlags Flags { get; set; }
		public string Text { get; set; }
	}
}
