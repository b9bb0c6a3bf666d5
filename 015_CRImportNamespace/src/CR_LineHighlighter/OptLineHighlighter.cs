/*
 * Options page that edits the line highlighter's settings through a working
 * LineHighlighterSettings object. When the page is prepared, or its options change, stored values
 * are loaded into that object and copied into the controls. On commit, the control values are
 * copied back into the object and saved. A separate quick-setting checkbox bypasses the working
 * object: it reads and writes only the Enabled value directly in storage. The _UpdatingInternally
 * flag stops UpdateSettings from reading the controls while UpdateControls is still filling them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_LineHighlighter
{
    [QuickSettingsSupported]
	public class OptLineHighlighter : OptionsPage
    {
        private CheckEdit chkEnabled;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch cswLineColor;
        private LabelControl lblLineColor;
        private LabelControl lblOpacity;
		private TrackBarControl trkLineOpacity;
		private CheckEdit rbnSolid;
        private LabelControl lblOpaque;
        private LabelControl lblTransparent;
        private CheckEdit chkQuickEnable;
		private CheckEdit chkShowInActiveViewOnly;
		/// <summary>
		/// Working copy of the settings, shared by prepare, commit and restore-defaults; created
		/// lazily through Settings.
		/// </summary>
		private LineHighlighterSettings _Settings;
		/// <summary>
		/// True only while UpdateControls runs, so a call to UpdateSettings in that window returns
		/// without touching Settings.
		/// </summary>
		private bool _UpdatingInternally;

		public OptLineHighlighter()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The quick-setting provider is built after base initialization, on top of the page's
			// own setup.
			InitializeQuickSettingProvider();
		}

		public static string GetCategory()
		{
			return "Editor\\Painting";
		}

		public static string GetPageName()
		{
			return "Line Highlighter";
		}

		public static DecoupledStorage Storage
		{
			get
			{
				// Each access opens a new storage object, which the caller must dispose, as
				// LoadOptions does with using.
				return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}

		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}

		private void InitializeComponent()
        {
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cswLineColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblLineColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.trkLineOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.rbnSolid = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblOpaque = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblTransparent = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkShowInActiveViewOnly = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)this.Images16x16).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSolid.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowInActiveViewOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 19);
            this.chkEnabled.TabIndex = 1;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // cswLineColor
            // 
            this.cswLineColor.BindingGroup = "Line Highlighter";
            this.cswLineColor.BindingSetting = "Line Color";
            this.cswLineColor.Color = System.Drawing.SystemColors.Control;
            this.cswLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswLineColor.DropDownOnMouseHover = false;
            this.cswLineColor.EditValue = "colorSwatch1";
            this.cswLineColor.InternalCloseOnLostFocus = true;
            this.cswLineColor.InternalCloseOnOuterMouseClick = true;
            this.cswLineColor.Location = new System.Drawing.Point(116, 68);
            this.cswLineColor.Name = "cswLineColor";
            this.cswLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswLineColor.Properties.PopupSizeable = false;
            this.cswLineColor.Properties.ShowPopupCloseButton = false;
            this.cswLineColor.ShowColorName = false;
            this.cswLineColor.Size = new System.Drawing.Size(152, 20);
            this.cswLineColor.TabIndex = 3;
            this.cswLineColor.ToolTip = null;
            // 
            // lblLineColor
            // 
            this.lblLineColor.Location = new System.Drawing.Point(24, 72);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Size = new System.Drawing.Size(49, 13);
            this.lblLineColor.TabIndex = 2;
            this.lblLineColor.Text = "Line color:";
            // 
            // lblOpacity
            // 
            this.lblOpacity.Location = new System.Drawing.Point(24, 104);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new System.Drawing.Size(61, 13);
            this.lblOpacity.TabIndex = 4;
            this.lblOpacity.Text = "Line opacity:";
            // 
            // trkLineOpacity
            // 
            this.trkLineOpacity.EditValue = null;
            this.trkLineOpacity.Location = new System.Drawing.Point(116, 96);
            this.trkLineOpacity.Name = "trkLineOpacity";
            this.trkLineOpacity.Properties.Maximum = 100;
            this.trkLineOpacity.Size = new System.Drawing.Size(152, 45);
            this.trkLineOpacity.TabIndex = 5;
            // 
            // rbnSolid
            // 
            this.rbnSolid.Location = new System.Drawing.Point(0, 0);
            this.rbnSolid.Name = "rbnSolid";
            this.rbnSolid.Size = new System.Drawing.Size(75, 19);
            this.rbnSolid.TabIndex = 0;
            // 
            // lblOpaque
            // 
            this.lblOpaque.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOpaque.Location = new System.Drawing.Point(228, 156);
            this.lblOpaque.Name = "lblOpaque";
            this.lblOpaque.Size = new System.Drawing.Size(36, 13);
            this.lblOpaque.TabIndex = 7;
            this.lblOpaque.Text = "opaque";
            // 
            // lblTransparent
            // 
            this.lblTransparent.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblTransparent.Location = new System.Drawing.Point(116, 156);
            this.lblTransparent.Name = "lblTransparent";
            this.lblTransparent.Size = new System.Drawing.Size(57, 13);
            this.lblTransparent.TabIndex = 6;
            this.lblTransparent.Text = "transparent";
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.Location = new System.Drawing.Point(143, 253);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Properties.Caption = "Line highlighter";
            this.chkQuickEnable.Size = new System.Drawing.Size(98, 19);
            this.chkQuickEnable.TabIndex = 8;
            this.chkQuickEnable.Visible = false;
            // 
            // chkShowInActiveViewOnly
            // 
            this.chkShowInActiveViewOnly.Location = new System.Drawing.Point(22, 40);
            this.chkShowInActiveViewOnly.Name = "chkShowInActiveViewOnly";
            this.chkShowInActiveViewOnly.Properties.Caption = "Show in Active View only";
            this.chkShowInActiveViewOnly.Size = new System.Drawing.Size(146, 19);
            this.chkShowInActiveViewOnly.TabIndex = 9;
            // 
            // OptLineHighlighter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkShowInActiveViewOnly);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.lblOpaque);
            this.Controls.Add(this.lblTransparent);
            this.Controls.Add(this.trkLineOpacity);
            this.Controls.Add(this.cswLineColor);
            this.Controls.Add(this.lblOpacity);
            this.Controls.Add(this.lblLineColor);
            this.Controls.Add(this.chkEnabled);
            this.Name = "OptLineHighlighter";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRightMarginLine_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRightMarginLine_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRightMarginLine_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)this.Images16x16).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSolid.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowInActiveViewOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void InitializeQuickSettingProvider()
        {
            // The visualizer is chkQuickEnable, which is hidden on this page, so the provider
            // shows it elsewhere.
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
            QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
            QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 8;
        }

        private void ehQuickSettingProviderRestoreDefaults(object sender, DevExpress.CodeRush.Core.QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            // If the visualizer is not a CheckEdit, the handler does nothing.
            CheckEdit editor = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (editor == null)
                return;
            using (DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                // Defaults are applied to a copy loaded from storage and are not saved; only the
                // checkbox reflects them until a commit.
                LineHighlighterSettings settings = LineHighlighterSettings.LoadFrom(storage);
                settings.ResetToDefaults();
                editor.Checked = settings.Enabled;
            }
        }

        private CheckEdit GetQuickSettingEnabledCheckBox(System.Windows.Forms.Control rootControl)
        {
            return rootControl as CheckEdit;
        }

        private void ehQuickSettingProviderCommitChanges(object sender, DevExpress.CodeRush.Core.QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit editor = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (editor == null)
                return;
            bool editorChecked = editor.Checked;
            using (DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                // The full stored settings are loaded first, so only Enabled changes and the other
                // values are written back unchanged.
                LineHighlighterSettings settings = LineHighlighterSettings.LoadFrom(storage);
                settings.Enabled = editorChecked;
                settings.Save(storage);
            }
            // Asks the options system to reload this page's options after the direct write to
            // storage.
            DevExpress.CodeRush.Core.CodeRush.Options.Reload(FullName);
        }

        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                LineHighlighterSettings settings = LineHighlighterSettings.LoadFrom(storage);
                chkQuickEnable.Checked = settings.Enabled;
            }
        }

        protected override void Dispose( bool disposing )
        {
			base.Dispose(disposing);
        }

		private LineHighlighterSettings Settings
		{
			get
			{
				// Created on first use, so Settings is never null for the methods below.
				if(_Settings == null)
				{
					_Settings = new LineHighlighterSettings();
				}
				return _Settings;
			}
		}

		public void UpdateSettings()
		{
			if(_UpdatingInternally)
			{
				return;
			}
			// Copies the control values into Settings and enables or disables the dependent
			// controls to match the Enabled state.
			Settings.Enabled = chkEnabled.Checked;
			Settings.Opacity = trkLineOpacity.Value;
			Settings.ShowInActiveViewOnly = chkShowInActiveViewOnly.Checked;
			EnableControls(Settings.Enabled);
		}

		public void UpdateControls()
		{
			// The flag is cleared in finally so that an exception while filling the controls
			// cannot leave UpdateSettings disabled.
			_UpdatingInternally = true;
			try
			{
				trkLineOpacity.Value = Settings.Opacity;
                EnableControls(Settings.Enabled);
				chkEnabled.Checked = Settings.Enabled;
				chkShowInActiveViewOnly.Checked = Settings.ShowInActiveViewOnly;
			}
			finally
			{
				_UpdatingInternally = false;
			}
            EnableControls(Settings.Enabled);
		}

		private static LineHighlighterSettings LoadOptions(DecoupledStorage storage)
		{
			if(storage == null)
			{
				// Unlike the quick-setting handlers, this path rejects a null storage outright.
				throw new ArgumentNullException("storage");
			}
			return LineHighlighterSettings.LoadFrom(storage);
		}

		public static LineHighlighterSettings LoadOptions()
		{
			using(DecoupledStorage storage = Storage)
			{
				return LoadOptions(storage);
			}
		}

		private void OnPreparePage(OptionsPageStorageEventArgs ea)
		{
			// The storage from the event args is disposed here, once Settings has been loaded from
			// it.
			using(DecoupledStorage storage = ea.Storage)
			{
				Settings.Load(storage);
			}
			UpdateControls();
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			// Options changed from elsewhere are reloaded exactly as when the page is first
			// prepared.
			OnPreparePage(ea);
		}

		private void OptRightMarginLine_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			OnPreparePage(ea);
		}

		private void OptRightMarginLine_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			// The controls are read into Settings before saving, so the saved values are whatever
			// the user last set on the page.
			UpdateSettings();
			using(DecoupledStorage storage = ea.Storage)
			{
				Settings.Save(storage);
			}
		}

		private void OptRightMarginLine_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			// The reset happens only in memory and in the controls; it reaches storage on the next
			// commit.
			Settings.ResetToDefaults();
			UpdateControls();
		}

		private void EnableControls(bool shouldEnabled)
		{
			chkShowInActiveViewOnly.Enabled = shouldEnabled;
			cswLineColor.Enabled = shouldEnabled;
			lblLineColor.Enabled = shouldEnabled;
			lblOpacity.Enabled = shouldEnabled;
			trkLineOpacity.Enabled = shouldEnabled;
			lblOpaque.Enabled = shouldEnabled;
			lblTransparent.Enabled = shouldEnabled;
		}

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling Enabled greys the dependent controls at once, without changing Settings
            // until the next commit.
            EnableControls(chkEnabled.Checked);
        }
    }
}
