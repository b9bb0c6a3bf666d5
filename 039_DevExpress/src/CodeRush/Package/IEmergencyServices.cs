using DevExpress.CodeRush.VisualStudio;

namespace DevExpress.CodeRush.Package {
	/// <summary>
	/// What the package still serves when the licence keeps its features from loading: the command
	/// chain that answers its emergency commands.
	/// </summary>
	public interface IEmergencyServices {
		IOleCommandListenerChain OleCommandListenerChain { get; }
	}
}
