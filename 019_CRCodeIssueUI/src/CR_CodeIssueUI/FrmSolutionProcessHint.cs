/*
 * Hint window that shows a status message and, in wide mode, a progress bar plus a button that
 * opens the code issues window. UpdateContentInfo sets the content, and UpdateProgress later moves
 * the bar from any thread.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;

namespace CR_CodeIssueUI {
	internal partial class FrmSolutionProcessHint : MessageHintBase {
		private delegate void UpdateProgressHandler(int value);

		public FrmSolutionProcessHint() {
			InitializeComponent();
		}

		public void UpdateContentInfo(string message, bool isWide, int processPercent, bool hasCodeIssuesWindowButton) {
			lblMessage.Text = message;
			if (isWide) {
				pnlWideAnalysisInfo.Visible = true;
				barProgress.Position = processPercent;
				// The button appears only when the caller asks for it and progress has reached
				// 100.
				btnIssuesWindow.Visible = hasCodeIssuesWindowButton && processPercent >= 100;
			}
			else {
				pnlWideAnalysisInfo.Visible = false;
				btnIssuesWindow.Visible = false;
				// In narrow mode the window shrinks by the hidden panel's height (38 in the
				// designer), so no blank area is left.
				Height -= pnlWideAnalysisInfo.Height;
			}
			barProgress.Refresh();
		}

		private void UpdateProgressInternal(int processPercent) {
			try {
				if (barProgress.Position == processPercent)
					return;
				barProgress.Position = processPercent;
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		public void UpdateProgress(int processPercent) {
			// BeginInvoke queues the update onto the bar's UI thread and returns without waiting.
			barProgress.BeginInvoke(new UpdateProgressHandler(UpdateProgressInternal), new object[] { processPercent });
		}

		private void btnIssuesWindow_Click(object sender, EventArgs e) {
			CodeRush.Command.Execute("ShowCodeIssues");
		}
	}
}
