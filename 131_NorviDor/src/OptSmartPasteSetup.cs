/*
 * Provides the options page that lists each intelligent paste extension and edits its line
 * threshold. The page holds its own SmartPasteSetupSettings, which it reloads from storage when
 * the page is prepared or options change and writes back on commit. The plug-in keeps a separate
 * copy and reloads it when this page's options change. Selecting a list entry copies that entry's
 * threshold into the spin editor. Editing the spinner writes the value straight into the selected
 * entry's ExtensionSettings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Localization;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace NorviDor
{
	[UserLevel(UserLevel.NewUser)]
	public class OptSmartPasteSetup : OptionsPage
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstExtensions;
		private System.Windows.Forms.Label lblExtensions;
		private System.Windows.Forms.Label lblMaxLines;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnMaxLines;
		private System.ComponentModel.Container components;

		private SmartPasteSetupSettings _Settings = new SmartPasteSetupSettings();
		public OptSmartPasteSetup()
		{
			InitializeComponent();

			// Must be last:
			ListBoxControlExt.FixItemHeight(lstExtensions);
		}
		protected override void Initialize()
		{
			base.Initialize();
		}

		#region Exposed OptionsPage Identity Properties

		public static string GetCategory()
		{
			return @"Editor\Clipboard";
		}
		public static string GetPageName()
		{
			return "Intelligent Paste Setup";
		}
		public static UserLevel GetLevel()
		{
			return CodeRush.Options.GetLevel(typeof(OptSmartPasteSetup));
		}
		/// <summary>
		/// Each call asks CodeRush for the storage of this page's category and name; the callers
		/// here dispose it with using.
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
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstExtensions = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.lblExtensions = new System.Windows.Forms.Label();
            this.lblMaxLines = new System.Windows.Forms.Label();
            this.spnMaxLines = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.lstExtensions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMaxLines.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lstExtensions
            // 
            this.lstExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lstExtensions.ItemHeight = 15;
            this.lstExtensions.Location = new System.Drawing.Point(0, 28);
            this.lstExtensions.Name = "lstExtensions";
            this.lstExtensions.Size = new System.Drawing.Size(236, 452);
            this.lstExtensions.TabIndex = 1;
            this.lstExtensions.SelectedIndexChanged += new System.EventHandler(this.lstExtensions_SelectedIndexChanged);
            // 
            // lblExtensions
            // 
            this.lblExtensions.AutoSize = true;
            this.lblExtensions.Location = new System.Drawing.Point(0, 8);
            this.lblExtensions.Name = "lblExtensions";
            this.lblExtensions.Size = new System.Drawing.Size(139, 13);
            this.lblExtensions.TabIndex = 0;
            this.lblExtensions.Text = "Intelligent Paste Extensions:";
            // 
            // lblMaxLines
            // 
            this.lblMaxLines.AutoSize = true;
            this.lblMaxLines.Location = new System.Drawing.Point(244, 31);
            this.lblMaxLines.Name = "lblMaxLines";
            this.lblMaxLines.Size = new System.Drawing.Size(144, 13);
            this.lblMaxLines.TabIndex = 2;
            this.lblMaxLines.Text = "Maximum # of &lines to trigger:";
            // 
            // spnMaxLines
            // 
            this.spnMaxLines.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnMaxLines.Location = new System.Drawing.Point(420, 29);
            this.spnMaxLines.Name = "spnMaxLines";
            this.spnMaxLines.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnMaxLines.Properties.DisplayFormat.FormatString = "n0";
            this.spnMaxLines.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnMaxLines.Properties.Mask.EditMask = "n0";
            this.spnMaxLines.Size = new System.Drawing.Size(75, 22);
            this.spnMaxLines.TabIndex = 3;
            this.spnMaxLines.EditValueChanged += new System.EventHandler(this.spnMaxLines_EditValueChanged);
            // 
            // OptSmartPasteSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.spnMaxLines);
            this.Controls.Add(this.lblMaxLines);
            this.Controls.Add(this.lblExtensions);
            this.Controls.Add(this.lstExtensions);
            this.Name = "OptSmartPasteSetup";
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartPasteSetup_PreparePage);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartPasteSetup_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.lstExtensions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnMaxLines.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Reload(DecoupledStorage storage)
		{
			// Loading before filling the list means the list shows the freshly read objects.
			_Settings.Load(storage);
			FillListBox();
		}

		#region Options Events

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}
		
		#endregion

		#region Event Handlers

		private void lstExtensions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void OptSmartPasteSetup_CommitChanges(object sender, OptionsPageStorageEventArgs e)
		{
			_Settings.Store(e.Storage);
		}

		private void OptSmartPasteSetup_PreparePage(object sender, OptionsPageStorageEventArgs e)
		{
			Reload(e.Storage);
		}

		#endregion

		private void spnMaxLines_EditValueChanged(object sender, EventArgs e)
		{
			if (CurrentSettings == null)
				return;
			// The decimal spinner value is truncated to int. When UpdateControls sets the spinner,
			// this writes the same value back, which the setter ignores.
			CurrentSettings.MaxLineThreshold = (int)spnMaxLines.Value;
		}
		#region Helpers

		private void FillListBox()
		{
			ListBoxItemCollection listBoxItems = lstExtensions.Items;
			ExtensionSettings[] extensionSettings = _Settings.Extensions;

			listBoxItems.BeginUpdate();
			try
			{
				// Fill the list box
				listBoxItems.Clear();
				for (int i = 0; i < extensionSettings.Length; i++)
					listBoxItems.Add(extensionSettings[i]);
			}
			finally
			{
				listBoxItems.EndUpdate();
			}

			// Repair index, if necessary:
			int newSelectedIndex = _Settings.SelectedIndex;
			if (newSelectedIndex >= extensionSettings.Length)
				newSelectedIndex = extensionSettings.Length - 1;
			lstExtensions.SelectedIndex = newSelectedIndex;
		}

		private void UpdateControls()
		{
			// With no selection the spinner and its label are disabled and keep their last value.
			bool enabled = CurrentSettings != null;
			if (enabled)
			{
				spnMaxLines.Value = CurrentSettings.MaxLineThreshold;
			}
			
			lblMaxLines.Enabled = enabled;
			spnMaxLines.Enabled = enabled;
		}
		#endregion
		#region Helper Properties

		private ExtensionSettings CurrentSettings
		{
			// Null when nothing is selected, which both users of this property check for.
			get { return lstExtensions.SelectedItem as ExtensionSettings; }
		}
		#endregion
	}
}
