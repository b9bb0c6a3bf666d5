// Stand-in for the control suite's popup-closed arguments (not served by any registry).
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	/// <summary>How a popup editor's popup was closed.</summary>
	public class ClosedEventArgs : EventArgs {
		public ClosedEventArgs(PopupCloseMode closeMode) {
			CloseMode = closeMode;
		}
		public PopupCloseMode CloseMode { get; private set; }
	}
	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);
}
