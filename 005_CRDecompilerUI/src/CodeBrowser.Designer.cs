namespace CR_DecompilerUI {
	using System.ComponentModel;
	using System.Windows.Forms;
	partial class CodeBrowser {
		private IContainer components = null;
		private WebBrowser browser;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.browser = new WebBrowser();
			this.SuspendLayout();
			this.browser.Dock = DockStyle.Fill;
			this.browser.Location = new System.Drawing.Point(0, 0);
			this.browser.MinimumSize = new System.Drawing.Size(20, 20);
			this.browser.Name = "browser";
			this.browser.ScriptErrorsSuppressed = true;
			this.browser.Size = new System.Drawing.Size(412, 322);
			this.browser.TabIndex = 0;
			this.browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.browser_DocumentCompleted);
			this.browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.browser_Navigating);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.browser);
			this.Name = "CodeBrowser";
			this.Size = new System.Drawing.Size(412, 322);
			this.ResumeLayout(false);
		}

	}
}
