using DevExpress.CodeRush.Core;
using System.Drawing;
using System.Windows.Forms;

namespace CR_CodeIssueUI 
{
	partial class OptCodeIssuesCatalog 
	{
		private System.ComponentModel.IContainer components = null;
		private CodeIssuesCatalog codeIssuesCatalog1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.codeIssuesCatalog1 = new CR_CodeIssueUI.CodeIssuesCatalog();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // codeIssuesCatalog1
            // 
            this.codeIssuesCatalog1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeIssuesCatalog1.Location = new System.Drawing.Point(0, 0);
            this.codeIssuesCatalog1.Name = "codeIssuesCatalog1";
            this.codeIssuesCatalog1.Size = new System.Drawing.Size(698, 534);
            this.codeIssuesCatalog1.TabIndex = 0;
            // 
            // OptCodeIssuesCatalog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.codeIssuesCatalog1);
            this.Name = "OptCodeIssuesCatalog";
            this.Size = new System.Drawing.Size(698, 534);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptNewCodeIssuesCatalog_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptNewCodeIssuesCatalog_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptNewCodeIssuesCatalog_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}		

		#endregion

		#region "Static Members"
		public static DecoupledStorage Storage
		{
			get
			{
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}
		#endregion

		#region "Overriden Properties"
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}
		#endregion

		#region "Misc Static Members"
		public static string FullPath
		{
			get
			{
				return GetCategory() + "\\" + GetPageName();
			}
		}
		
		
		public static void Show()
		{
			CodeRush.Command.Execute("Options", FullPath);
		}

		#endregion
	}
}
