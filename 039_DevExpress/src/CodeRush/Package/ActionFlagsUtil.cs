using DevExpress.CodeRush.Foundation.Actions;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// The IDE's command options and flags as the engine's actions name them, and back. The options
	/// and the first five flags are the IDE's, in its order and bit for bit.
	/// </summary>
	public static class ActionFlagsUtil {
		public static ActionPromptOption ToActionPromptOption(OLECMDEXECOPT option) {
			return (ActionPromptOption)(int)option;
		}
		public static ActionQueryStatusOption ToActionQueryStatusOption(OLECMDTEXTF textFlags) {
			return (ActionQueryStatusOption)(int)textFlags;
		}
		public static ActionQueryStatusFlags ToActionQueryStatusFlags(OLECMDF flags) {
			return (ActionQueryStatusFlags)(int)flags;
		}
		/// <summary>Only the IDE's flags go back; Disabled and Hidden win over Enabled and Visible.</summary>
		public static OLECMDF FromActionQueryStatusFlags(ActionQueryStatusFlags flags) {
			const ActionQueryStatusFlags ideFlags = ActionQueryStatusFlags.Supported | ActionQueryStatusFlags.Enabled |
				ActionQueryStatusFlags.Latched | ActionQueryStatusFlags.Ninched | ActionQueryStatusFlags.Invisible;
			ActionQueryStatusFlags result = flags & ideFlags;
			if ((flags & ActionQueryStatusFlags.Disabled) != 0)
				result &= ~ActionQueryStatusFlags.Enabled;
			return (OLECMDF)(int)result;
		}
	}
}
