using System;
using DevExpress.CodeRush.Core;
using Refactor_Renaming.Safe;

namespace Refactor_Renaming.Options
{
	/// <summary>
	/// Options page of Safe Rename, stored under Editor\Refactoring: the prefix of the new member's
	/// name and the message of the Obsolete attribute put on the old one (%NewName% stands for the new
	/// name). The plug-in reads the stored options through LoadOptions and
	/// reloads them when this page changes.
	/// </summary>
	public class PluginOptions_SafeRename : OptionsPage
	{
		private System.Windows.Forms.Label lblNamePrefix;
		private System.Windows.Forms.TextBox txtNamePrefix;
		private System.Windows.Forms.Label lblWarningMessage;
		private System.Windows.Forms.TextBox txtWarningMessage;

		public PluginOptions_SafeRename()
		{
			InitializeComponent();
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}
		public static string GetPageName()
		{
			return "Safe Rename";
		}
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}

		/// <summary>The stored options (the defaults for keys not stored).</summary>
		public static SafeRenameOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return SafeRenameOptions.LoadFrom(storage);
		}

		private void InitializeComponent()
		{
			lblNamePrefix = new System.Windows.Forms.Label();
			txtNamePrefix = new System.Windows.Forms.TextBox();
			lblWarningMessage = new System.Windows.Forms.Label();
			txtWarningMessage = new System.Windows.Forms.TextBox();
			SuspendLayout();
			lblNamePrefix.Location = new System.Drawing.Point(12, 12);
			lblNamePrefix.Size = new System.Drawing.Size(300, 16);
			lblNamePrefix.Text = "Prefix of the new name:";
			txtNamePrefix.Location = new System.Drawing.Point(12, 30);
			txtNamePrefix.Size = new System.Drawing.Size(300, 20);
			lblWarningMessage.Location = new System.Drawing.Point(12, 60);
			lblWarningMessage.Size = new System.Drawing.Size(400, 16);
			lblWarningMessage.Text = "Obsolete attribute's message (%NewName% is the new name):";
			txtWarningMessage.Location = new System.Drawing.Point(12, 78);
			txtWarningMessage.Size = new System.Drawing.Size(400, 20);
			Controls.Add(lblNamePrefix);
			Controls.Add(txtNamePrefix);
			Controls.Add(lblWarningMessage);
			Controls.Add(txtWarningMessage);
			Name = "PluginOptions_SafeRename";
			PreparePage += new OptionsPage.PreparePageEventHandler(OnPreparePage);
			RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(OnRestoreDefaults);
			CommitChanges += new OptionsPage.CommitChangesEventHandler(OnCommitChanges);
			ResumeLayout(false);
		}

		private void TransferToControls(SafeRenameOptions options)
		{
			txtNamePrefix.Text = options.NamePrefix;
			txtWarningMessage.Text = options.AttrWarningMessage;
		}
		private void OnPreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferToControls(SafeRenameOptions.LoadFrom(ea.Storage));
		}
		private void OnRestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferToControls(SafeRenameOptions.Default);
		}
		private void OnCommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			SafeRenameOptions options = new SafeRenameOptions();
			options.NamePrefix = txtNamePrefix.Text;
			options.AttrWarningMessage = txtWarningMessage.Text;
			using (DecoupledStorage storage = ea.Storage)
				options.Save(storage);
		}
	}
}
