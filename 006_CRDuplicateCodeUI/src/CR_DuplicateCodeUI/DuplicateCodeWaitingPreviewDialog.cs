using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// Editor hint of the corner icon while the background search waits for its next check; it
	/// offers to scan now, as the paused hint does.
	/// </summary>
	public class DuplicateCodeWaitingPreviewDialog : MessageHintBase {
		public DuplicateCodeWaitingPreviewDialog() {
			Label title = new Label();
			title.AutoSize = true;
			title.Dock = DockStyle.Top;
			title.Font = new Font("Microsoft Sans Serif", 16F);
			title.ForeColor = Color.FromArgb(149, 33, 106);
			title.Text = "Waiting to Check";
			LabelControl text = new LabelControl();
			text.AutoSizeMode = LabelAutoSizeMode.Vertical;
			text.Dock = DockStyle.Top;
			text.Text = "The background search for duplicate code starts once the code has been left unchanged for a while.";
			LinkLabel scanNow = new LinkLabel();
			scanNow.Dock = DockStyle.Top;
			scanNow.Text = "Scan now";
			scanNow.LinkClicked += delegate {
				CodeRush.Hints.CloseEditorHint();
				var analysisEngine = DuplicateCodeService.GetAnalysisEngine();
				if (analysisEngine != null)
					analysisEngine.ForceAnalysis();
			};
			Controls.Add(scanNow);
			Controls.Add(text);
			Controls.Add(title);
			AutoSize = true;
			BorderColor = Color.FromArgb(240, 236, 199);
			ClientSize = new Size(323, 89);
			Padding = new Padding(5);
		}
	}
}
