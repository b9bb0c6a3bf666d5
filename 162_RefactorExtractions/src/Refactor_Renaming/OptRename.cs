/*
 * Provides the CodeRush options page for rename settings, filed under Editor\Refactoring as
 * "Rename". On PreparePage and HandleOptionsChanged, it reads a RenameOptions from the supplied
 * storage and copies it onto the controls. RestoreDefaults copies a fresh default RenameOptions
 * onto the controls instead. CommitChanges reads the controls back into a new RenameOptions and
 * writes it to the storage. The page keeps no copy of the values between these events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace Refactor_Renaming
{
	public class OptRename : OptionsPage
	{
		#region fields
		private ToolTipController tipController;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// chkAlwaysSelect, chkSmartSelect and chkNeverSelect share RadioGroupIndex 1 in
		/// InitializeComponent, so they act as one radio group that maps onto LinkSelection.
		/// </summary>
		private CheckEdit chkAlwaysSelect;
		private CheckEdit chkSmartSelect;
		private CheckEdit chkNeverSelect;
		private CheckEdit chkUseCascadeRename;
		private CheckEdit chkVisualizeProgress;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region ZenmeRix/CodeRush

		public OptRename()
		{
			/// <summary>
			/// This call is required by the DXperience Designer.
			/// </summary>
			InitializeComponent();
		}
		protected override void Initialize()
		{
			base.Initialize();
		}
		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}
		public static string GetPageName()
		{
			return "Rename";
		}
		/// <summary>
		/// Looks up storage with the same category and page-name pair that Category and PageName
		/// report.
		/// </summary>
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
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkAlwaysSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.tipController = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
			this.lblText = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkSmartSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkNeverSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseCascadeRename = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkVisualizeProgress = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCascadeRename.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProgress.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkAlwaysSelect
			// 
			this.chkAlwaysSelect.Location = new System.Drawing.Point(20, 48);
			this.chkAlwaysSelect.Name = "chkAlwaysSelect";
			// 
			// 
			// 
			this.chkAlwaysSelect.Properties.Caption = "Always select the identifier at the caret";
			this.chkAlwaysSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkAlwaysSelect.Properties.RadioGroupIndex = 1;
			this.chkAlwaysSelect.Size = new System.Drawing.Size(464, 18);
			this.chkAlwaysSelect.TabIndex = 2;
			this.chkAlwaysSelect.TabStop = false;
			this.chkAlwaysSelect.ToolTipController = this.tipController;
			// 
			// tipController
			// 
			this.tipController.AutoPopDelay = 10000;
			// 
			// lblText
			// 
			this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblText.Location = new System.Drawing.Point(12, 20);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(472, 16);
			this.tipController.SetSuperTip(this.lblText, null);
			this.lblText.TabIndex = 3;
			this.lblText.Text = "When invoking Rename and there is no selection: ";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(48, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 40);
			this.tipController.SetSuperTip(this.label1, null);
			this.label1.TabIndex = 6;
			this.label1.Text = "(only when the caret is at the start of the identifier or immediately left of a l" +
				"ower-case character)";
			// 
			// chkSmartSelect
			// 
			this.chkSmartSelect.Location = new System.Drawing.Point(20, 72);
			this.chkSmartSelect.Name = "chkSmartSelect";
			// 
			// 
			// 
			this.chkSmartSelect.Properties.Caption = "Smart select";
			this.chkSmartSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkSmartSelect.Properties.RadioGroupIndex = 1;
			this.chkSmartSelect.Size = new System.Drawing.Size(464, 18);
			this.chkSmartSelect.TabIndex = 4;
			this.chkSmartSelect.TabStop = false;
			this.chkSmartSelect.ToolTipController = this.tipController;
			// 
			// chkNeverSelect
			// 
			this.chkNeverSelect.Location = new System.Drawing.Point(20, 152);
			this.chkNeverSelect.Name = "chkNeverSelect";
			// 
			// 
			// 
			this.chkNeverSelect.Properties.Caption = "Never select the identifier";
			this.chkNeverSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkNeverSelect.Properties.RadioGroupIndex = 1;
			this.chkNeverSelect.Size = new System.Drawing.Size(464, 18);
			this.chkNeverSelect.TabIndex = 5;
			this.chkNeverSelect.TabStop = false;
			this.chkNeverSelect.ToolTipController = this.tipController;
			// 
			// chkUseCascadeRename
			// 
			this.chkUseCascadeRename.Location = new System.Drawing.Point(20, 218);
			this.chkUseCascadeRename.Name = "chkUseCascadeRename";
			// 
			// 
			// 
			this.chkUseCascadeRename.Properties.Caption = "Use cascade rename";
			this.chkUseCascadeRename.Size = new System.Drawing.Size(219, 18);
			this.chkUseCascadeRename.TabIndex = 7;
			// 
			// chkVisualizeProgress
			// 
			this.chkVisualizeProgress.Location = new System.Drawing.Point(20, 242);
			this.chkVisualizeProgress.Name = "chkVisualizeProgress";
			// 
			// 
			// 
			this.chkVisualizeProgress.Properties.Caption = "Visualize progress";
			this.chkVisualizeProgress.Size = new System.Drawing.Size(464, 18);
			this.chkVisualizeProgress.TabIndex = 8;
			// 
			// OptRename
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkVisualizeProgress);
			this.Controls.Add(this.chkUseCascadeRename);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkNeverSelect);
			this.Controls.Add(this.chkSmartSelect);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.chkAlwaysSelect);
			this.Name = "OptRename";
			this.tipController.SetSuperTip(this, null);
			this.Load += new System.EventHandler(this.OptRename_Load);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRename_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRename_RestoreDefaults);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRename_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCascadeRename.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProgress.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Reloads the controls from the changed storage, taking the same path as PreparePage.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			TransferToControls(LoadOptions(ea.Storage));
		}
		/// <summary>
		/// Null options leave the controls untouched, and a SelectionOption outside the three
		/// handled cases leaves the radio group as it was.
		/// </summary>
		private void TransferToControls(RenameOptions options)
		{
			if (options == null)
				return;
			switch (options.SelectionOption)
			{
				case LinkSelection.Never:
					chkNeverSelect.Checked = true;
					break;
				case LinkSelection.Always:
					chkAlwaysSelect.Checked = true;
					break;
				case LinkSelection.Smart:
					chkSmartSelect.Checked = true;
					break;
			}
			chkUseCascadeRename.Checked = options.UseCascadeRename;
			chkVisualizeProgress.Checked = options.VisualizeProgress;
		}
		private RenameOptions GetFromControls()
		{
			RenameOptions options = new RenameOptions();
			// The checks run Never, Always, Smart. If no radio is checked, the value keeps the
			// constructor default, Smart, so committing an empty group saves Smart.
			if (chkNeverSelect.Checked)
				options.SelectionOption = LinkSelection.Never;
			else if (chkAlwaysSelect.Checked)
				options.SelectionOption = LinkSelection.Always;
			else if (chkSmartSelect.Checked)
				options.SelectionOption = LinkSelection.Smart;
			options.UseCascadeRename = chkUseCascadeRename.Checked;
			options.VisualizeProgress = chkVisualizeProgress.Checked;
			return options;
		}
		/// <summary>
		/// Starts from the defaults before Load, so a null storage yields Smart with cascade rename
		/// and progress display both off.
		/// </summary>
		private static RenameOptions LoadOptions(DecoupledStorage storage)
		{
			RenameOptions options = new RenameOptions();
			options.Load(storage);
			return options;
		}
		private void OptRename_Load(object sender, System.EventArgs e)
		{
		}
		private void OptRename_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			TransferToControls(LoadOptions(ea.Storage));
		}
		private void OptRename_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			TransferToControls(RenameOptions.Default);
		}
		/// <summary>
		/// The using block disposes the event's storage once the options are saved.
		/// </summary>
		private void OptRename_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			RenameOptions options = GetFromControls();
			using (DecoupledStorage storage = ea.Storage)
			{
				options.Save(storage);
			}
		}
	}
}
