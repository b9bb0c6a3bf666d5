using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer.Options {
	partial class OptExceptionWindow {
		private IContainer components = null;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.wbSamplePreview = new System.Windows.Forms.WebBrowser();
			this.lbColors = new DevExpress.CodeRush.UserControls.ColorSettingList();
			((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelControl1.Location = new System.Drawing.Point(10, 3);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(39, 13);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Colors:";
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(10, 238);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(79, 13);
			this.labelControl2.TabIndex = 5;
			this.labelControl2.Text = "Sample preview:";
			// 
			// wbSamplePreview
			// 
			this.wbSamplePreview.AllowNavigation = false;
			this.wbSamplePreview.AllowWebBrowserDrop = false;
			this.wbSamplePreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
			this.wbSamplePreview.IsWebBrowserContextMenuEnabled = false;
			this.wbSamplePreview.Location = new System.Drawing.Point(10, 256);
			this.wbSamplePreview.MinimumSize = new System.Drawing.Size(20, 20);
			this.wbSamplePreview.Name = "wbSamplePreview";
			this.wbSamplePreview.ScriptErrorsSuppressed = true;
			this.wbSamplePreview.Size = new System.Drawing.Size(514, 185);
			this.wbSamplePreview.TabIndex = 6;
			this.wbSamplePreview.TabStop = false;
			this.wbSamplePreview.WebBrowserShortcutsEnabled = false;
			// 
			// lbColors
			// 
			this.lbColors.BindingGroup = "Exceptions and Stack Traces";
			this.lbColors.Location = new System.Drawing.Point(10, 22);
			this.lbColors.Name = "lbColors";
			this.lbColors.PageName = null;
			this.lbColors.Size = new System.Drawing.Size(402, 210);
			this.lbColors.TabIndex = 7;
			this.lbColors.ColorChanged += new System.EventHandler(this.lbColors_ColorChanged);
			// 
			// OptExceptionWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.Controls.Add(this.lbColors);
			this.Controls.Add(this.wbSamplePreview);
			this.Controls.Add(this.labelControl2);
			this.Controls.Add(this.labelControl1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "OptExceptionWindow";
			this.Size = new System.Drawing.Size(527, 445);
			((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		public static DevExpress.CodeRush.Core.DecoupledStorage Storage { get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		public static string FullPath { get { return GetCategory()+ @"\" + GetPageName(); } }
		public static void Show() {
			DevExpress.CodeRush.Core.CodeRush.Command.Execute("Options", FullPath);
		}
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private System.Windows.Forms.WebBrowser wbSamplePreview;
		private DevExpress.CodeRush.UserControls.ColorSettingList lbColors;

	}
}
