using System;
using System.Drawing;
using System.Windows.Forms;

namespace CR_CodeIssueUI {
	/// <summary>
	/// The "why?" link the code fix hint puts after "(no fixes available)": it
	/// holds the reason the last fix gave for being unavailable and shows it beside itself when clicked.
	/// </summary>
	internal class WhyLinkLabel : LinkLabel {
		const string STR_Why = "why?";
		readonly ToolTip _ToolTip = new ToolTip();

		public WhyLinkLabel(string reason) {
			Reason = reason;
			Text = STR_Why;
			AutoSize = true;
			Font = new Font("Arial", 8);
			_ToolTip.SetToolTip(this, reason);
		}

		public string Reason { get; private set; }

		protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e) {
			base.OnLinkClicked(e);
			_ToolTip.Show(Reason, this, new Point(0, Height));
		}

		protected override void Dispose(bool disposing) {
			if (disposing)
				_ToolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
