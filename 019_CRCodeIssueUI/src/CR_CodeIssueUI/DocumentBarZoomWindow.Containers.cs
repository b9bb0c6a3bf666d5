using System.Windows.Forms;

namespace CR_CodeIssueUI {
	public partial class DocumentBarZoomWindow {
		/// <summary>
		/// Repaints the issue containers this window owns (an issue row the mouse entered redraws its siblings, so
		/// only the hovered one shows as hot).
		/// </summary>
		internal void InvalidateContainers() {
			foreach (Form form in OwnedForms) {
				DocumentBarIssueContainer container = form as DocumentBarIssueContainer;
				if (container != null)
					container.Invalidate();
			}
		}
	}
}
