/*
 * Provides the options page for region painting: check boxes for turning painting on and for
 * showing the region name, and six color swatches for collapsed and expanded regions. A lazily
 * loaded RegionOptions object holds the page's state. The page's prepare, commit and
 * restore-defaults events move it between storage and the controls, and a check-box change only
 * refreshes which controls are enabled. A separate quick-setting path works on a hidden check box
 * and reads and writes only the Enabled flag in its own freshly loaded RegionOptions, without
 * touching the page's cached copy.
 */
using System;
using System.Windows.Forms;

namespace CR_Regions
{
    partial class OptRegionPainting {
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblCollapsedTextColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblCollapsedLineColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblExpandedRegions = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblCollapsedRegions = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblExpandedLineColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblExpandedTextColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblCollapsedFillColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkShowNameAtTheEnd = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblExpandedArrowColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.clrCollapsedText = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            this.clrCollapsedFill = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            this.clrCollapsedLine = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            this.clrExpandedText = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            this.clrExpandedLine = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            this.clrExpandedArrow = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowNameAtTheEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedFill.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedLine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedLine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedArrow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(149, 18);
            this.chkEnabled.TabIndex = 1;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // lblCollapsedTextColor
            // 
            this.lblCollapsedTextColor.AutoSize = true;
            this.lblCollapsedTextColor.Location = new System.Drawing.Point(39, 64);
            this.lblCollapsedTextColor.Name = "lblCollapsedTextColor";
            this.lblCollapsedTextColor.Size = new System.Drawing.Size(61, 13);
            this.lblCollapsedTextColor.TabIndex = 2;
            this.lblCollapsedTextColor.Text = "Text Color:";
            // 
            // lblCollapsedLineColor
            // 
            this.lblCollapsedLineColor.AutoSize = true;
            this.lblCollapsedLineColor.Location = new System.Drawing.Point(39, 125);
            this.lblCollapsedLineColor.Name = "lblCollapsedLineColor";
            this.lblCollapsedLineColor.Size = new System.Drawing.Size(58, 13);
            this.lblCollapsedLineColor.TabIndex = 4;
            this.lblCollapsedLineColor.Text = "Line Color:";
            // 
            // lblExpandedRegions
            // 
            this.lblExpandedRegions.AutoSize = true;
            this.lblExpandedRegions.Location = new System.Drawing.Point(23, 152);
            this.lblExpandedRegions.Name = "lblExpandedRegions";
            this.lblExpandedRegions.Size = new System.Drawing.Size(96, 13);
            this.lblExpandedRegions.TabIndex = 6;
            this.lblExpandedRegions.Text = "Expanded Regions";
            // 
            // lblCollapsedRegions
            // 
            this.lblCollapsedRegions.AutoSize = true;
            this.lblCollapsedRegions.Location = new System.Drawing.Point(23, 39);
            this.lblCollapsedRegions.Name = "lblCollapsedRegions";
            this.lblCollapsedRegions.Size = new System.Drawing.Size(94, 13);
            this.lblCollapsedRegions.TabIndex = 1;
            this.lblCollapsedRegions.Text = "Collapsed Regions";
            // 
            // lblExpandedLineColor
            // 
            this.lblExpandedLineColor.AutoSize = true;
            this.lblExpandedLineColor.Location = new System.Drawing.Point(39, 209);
            this.lblExpandedLineColor.Name = "lblExpandedLineColor";
            this.lblExpandedLineColor.Size = new System.Drawing.Size(58, 13);
            this.lblExpandedLineColor.TabIndex = 9;
            this.lblExpandedLineColor.Text = "Line Color:";
            // 
            // lblExpandedTextColor
            // 
            this.lblExpandedTextColor.AutoSize = true;
            this.lblExpandedTextColor.Location = new System.Drawing.Point(39, 180);
            this.lblExpandedTextColor.Name = "lblExpandedTextColor";
            this.lblExpandedTextColor.Size = new System.Drawing.Size(61, 13);
            this.lblExpandedTextColor.TabIndex = 7;
            this.lblExpandedTextColor.Text = "Text Color:";
            // 
            // lblCollapsedFillColor
            // 
            this.lblCollapsedFillColor.AutoSize = true;
            this.lblCollapsedFillColor.Location = new System.Drawing.Point(39, 94);
            this.lblCollapsedFillColor.Name = "lblCollapsedFillColor";
            this.lblCollapsedFillColor.Size = new System.Drawing.Size(51, 13);
            this.lblCollapsedFillColor.TabIndex = 11;
            this.lblCollapsedFillColor.Text = "Fill Color:";
            // 
            // chkShowNameAtTheEnd
            // 
            this.chkShowNameAtTheEnd.Location = new System.Drawing.Point(40, 246);
            this.chkShowNameAtTheEnd.Name = "chkShowNameAtTheEnd";
            this.chkShowNameAtTheEnd.Properties.Caption = "Show region name at the start and end ";
            this.chkShowNameAtTheEnd.Size = new System.Drawing.Size(216, 18);
            this.chkShowNameAtTheEnd.TabIndex = 12;
            this.chkShowNameAtTheEnd.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // lblExpandedArrowColor
            // 
            this.lblExpandedArrowColor.AutoSize = true;
            this.lblExpandedArrowColor.Location = new System.Drawing.Point(39, 279);
            this.lblExpandedArrowColor.Name = "lblExpandedArrowColor";
            this.lblExpandedArrowColor.Size = new System.Drawing.Size(68, 13);
            this.lblExpandedArrowColor.TabIndex = 14;
            this.lblExpandedArrowColor.Text = "Arrow Color:";
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(312, 327);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(105, 17);
            this.chkQuickEnable.TabIndex = 15;
            this.chkQuickEnable.Text = "Regions painting";
            this.chkQuickEnable.Visible = false;
            // 
            // clrCollapsedText
            // 
            this.clrCollapsedText.BindingGroup = "Regions";
            this.clrCollapsedText.BindingSetting = "CollapsedText";
            this.clrCollapsedText.Color = System.Drawing.Color.FromArgb(((int)(((byte)(182)))), ((int)(((byte)(71)))), ((int)(((byte)(71)))));
            this.clrCollapsedText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrCollapsedText.DropDownOnMouseHover = false;
            this.clrCollapsedText.InternalCloseOnLostFocus = true;
            this.clrCollapsedText.InternalCloseOnOuterMouseClick = true;
            this.clrCollapsedText.Location = new System.Drawing.Point(113, 61);
            this.clrCollapsedText.Name = "clrCollapsedText";
            this.clrCollapsedText.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrCollapsedText.Properties.PopupSizeable=false;
            this.clrCollapsedText.Properties.ShowPopupCloseButton=false;
            this.clrCollapsedText.ShowColorName = false;
            this.clrCollapsedText.Size = new System.Drawing.Size(152, 20);
            this.clrCollapsedText.TabIndex = 16;
            this.clrCollapsedText.ToolTip = null;
            // 
            // clrCollapsedFill
            // 
            this.clrCollapsedFill.BindingGroup = "Regions";
            this.clrCollapsedFill.BindingSetting = "CollapsedFill";
            this.clrCollapsedFill.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this.clrCollapsedFill.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrCollapsedFill.DropDownOnMouseHover = false;
            this.clrCollapsedFill.InternalCloseOnLostFocus = true;
            this.clrCollapsedFill.InternalCloseOnOuterMouseClick = true;
            this.clrCollapsedFill.Location = new System.Drawing.Point(113, 91);
            this.clrCollapsedFill.Name = "clrCollapsedFill";
            this.clrCollapsedFill.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrCollapsedFill.Properties.PopupSizeable=false;
            this.clrCollapsedFill.Properties.ShowPopupCloseButton=false;
            this.clrCollapsedFill.ShowColorName = false;
            this.clrCollapsedFill.Size = new System.Drawing.Size(152, 20);
            this.clrCollapsedFill.TabIndex = 17;
            this.clrCollapsedFill.ToolTip = null;
            // 
            // clrCollapsedLine
            // 
            this.clrCollapsedLine.BindingGroup = "Regions";
            this.clrCollapsedLine.BindingSetting = "CollapsedLine";
            this.clrCollapsedLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(194)))), ((int)(((byte)(194)))));
            this.clrCollapsedLine.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrCollapsedLine.DropDownOnMouseHover = false;
            this.clrCollapsedLine.InternalCloseOnLostFocus = true;
            this.clrCollapsedLine.InternalCloseOnOuterMouseClick = true;
            this.clrCollapsedLine.Location = new System.Drawing.Point(113, 122);
            this.clrCollapsedLine.Name = "clrCollapsedLine";
            this.clrCollapsedLine.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrCollapsedLine.Properties.PopupSizeable=false;
            this.clrCollapsedLine.Properties.ShowPopupCloseButton=false;
            this.clrCollapsedLine.ShowColorName = false;
            this.clrCollapsedLine.Size = new System.Drawing.Size(152, 20);
            this.clrCollapsedLine.TabIndex = 18;
            this.clrCollapsedLine.ToolTip = null;
            // 
            // clrExpandedText
            // 
            this.clrExpandedText.BindingGroup = "Regions";
            this.clrExpandedText.BindingSetting = "ExpandedText";
            this.clrExpandedText.Color = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(78)))), ((int)(((byte)(158)))));
            this.clrExpandedText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrExpandedText.DropDownOnMouseHover = false;
            this.clrExpandedText.InternalCloseOnLostFocus = true;
            this.clrExpandedText.InternalCloseOnOuterMouseClick = true;
            this.clrExpandedText.Location = new System.Drawing.Point(113, 177);
            this.clrExpandedText.Name = "clrExpandedText";
            this.clrExpandedText.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrExpandedText.Properties.PopupSizeable=false;
            this.clrExpandedText.Properties.ShowPopupCloseButton=false;
            this.clrExpandedText.ShowColorName = false;
            this.clrExpandedText.Size = new System.Drawing.Size(152, 20);
            this.clrExpandedText.TabIndex = 19;
            this.clrExpandedText.ToolTip = null;
            // 
            // clrExpandedLine
            // 
            this.clrExpandedLine.BindingGroup = "Regions";
            this.clrExpandedLine.BindingSetting = "ExpandedLine";
            this.clrExpandedLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(220)))), ((int)(((byte)(250)))));
            this.clrExpandedLine.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrExpandedLine.DropDownOnMouseHover = false;
            this.clrExpandedLine.InternalCloseOnLostFocus = true;
            this.clrExpandedLine.InternalCloseOnOuterMouseClick = true;
            this.clrExpandedLine.Location = new System.Drawing.Point(113, 206);
            this.clrExpandedLine.Name = "clrExpandedLine";
            this.clrExpandedLine.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrExpandedLine.Properties.PopupSizeable=false;
            this.clrExpandedLine.Properties.ShowPopupCloseButton=false;
            this.clrExpandedLine.ShowColorName = false;
            this.clrExpandedLine.Size = new System.Drawing.Size(152, 20);
            this.clrExpandedLine.TabIndex = 20;
            this.clrExpandedLine.ToolTip = null;
            // 
            // clrExpandedArrow
            // 
            this.clrExpandedArrow.BindingGroup = "Regions";
            this.clrExpandedArrow.BindingSetting = "ExpandedArrow";
            this.clrExpandedArrow.Color = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(78)))), ((int)(((byte)(158)))));
            this.clrExpandedArrow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrExpandedArrow.DropDownOnMouseHover = false;
            this.clrExpandedArrow.InternalCloseOnLostFocus = true;
            this.clrExpandedArrow.InternalCloseOnOuterMouseClick = true;
            this.clrExpandedArrow.Location = new System.Drawing.Point(113, 276);
            this.clrExpandedArrow.Name = "clrExpandedArrow";
            this.clrExpandedArrow.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrExpandedArrow.Properties.PopupSizeable=false;
            this.clrExpandedArrow.Properties.ShowPopupCloseButton=false;
            this.clrExpandedArrow.ShowColorName = false;
            this.clrExpandedArrow.Size = new System.Drawing.Size(152, 20);
            this.clrExpandedArrow.TabIndex = 21;
            this.clrExpandedArrow.ToolTip = null;
            // 
            // OptRegionPainting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.clrExpandedArrow);
            this.Controls.Add(this.clrExpandedLine);
            this.Controls.Add(this.clrExpandedText);
            this.Controls.Add(this.clrCollapsedLine);
            this.Controls.Add(this.clrCollapsedFill);
            this.Controls.Add(this.clrCollapsedText);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.lblExpandedArrowColor);
            this.Controls.Add(this.chkShowNameAtTheEnd);
            this.Controls.Add(this.lblCollapsedFillColor);
            this.Controls.Add(this.lblExpandedLineColor);
            this.Controls.Add(this.lblExpandedTextColor);
            this.Controls.Add(this.lblCollapsedLineColor);
            this.Controls.Add(this.lblCollapsedTextColor);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.lblCollapsedRegions);
            this.Controls.Add(this.lblExpandedRegions);
            this.Name = "OptRegionPainting";
            this.Title = "Region Painting";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRegionPainting_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRegionPainting_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRegionPainting_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowNameAtTheEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedFill.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedLine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrCollapsedLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedLine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedArrow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrExpandedArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }
        #endregion
    }
    
    [DevExpress.CodeRush.Core.QuickSettingsSupportedAttribute()]
    public partial class OptRegionPainting : DevExpress.CodeRush.Core.OptionsPage {
        /// <summary>
        /// Captions that UpdateEnabledContols greys out together with the controls they label.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCollapsedTextColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCollapsedLineColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblExpandedRegions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCollapsedRegions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblExpandedLineColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblExpandedTextColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCollapsedFillColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowNameAtTheEnd;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblExpandedArrowColor;
        /// <summary>
        /// Hidden on the page itself; it is handed to the quick-setting provider as its visualizer.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;

        /// <summary>
        /// Backing field for the Options property; it stays null until first read.
        /// </summary>
        private RegionOptions _Options;
        /// <summary>
        /// Each swatch's BindingSetting names the setting it shows within the "Regions" binding
        /// group.
        /// </summary>
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrCollapsedText;
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrCollapsedFill;
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrCollapsedLine;
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrExpandedText;
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrExpandedLine;
        private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrExpandedArrow;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;

        /// <summary>
        /// InitializeComponent must run first, because the quick-setting setup reads chkQuickEnable
        /// and would otherwise get a null control.
        /// </summary>
        public OptRegionPainting()
        {
            InitializeComponent();
            InitializeQuickSettingProvider();
        }
        /// <summary>
        /// Static, so that Storage can find the page's settings without an instance; the instance
        /// Category property returns the same value.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Painting";
        }

        public static string GetPageName()
        {
            return "Regions";
        }

        /// <summary>
        /// Each read asks the options system for a storage object, which the caller must dispose,
        /// as the Options getter does with its using block.
        /// </summary>
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage {
            get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category {
            get { return GetCategory(); }
        }

        public override string PageName {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Wires the hidden check box and three handlers into a new provider, so the Enabled flag
        /// can be toggled from the quick-settings list under the "Visualize" category.
        /// </summary>
        private void InitializeQuickSettingProvider() {
            QuickSettingProvider = new DevExpress.CodeRush.Core.OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
            QuickSettingProvider.CommitChanges += new DevExpress.CodeRush.Core.OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
            QuickSettingProvider.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 6;
        }

        /// <summary>
        /// Reloads the cached options from the storage passed in and repaints every control from
        /// them.
        /// </summary>
        protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            Options.LoadFrom(ea.Storage);
            UpdateControls();
        }

        /// <summary>
        /// Shows the default Enabled value on the visualizer but saves nothing, because the reset
        /// copy is dropped when the using block ends.
        /// </summary>
        void ehQuickSettingProviderRestoreDefaults(object sender, DevExpress.CodeRush.Core.QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit control = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (control == null)
            {
                return;
            }
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                RegionOptions options = RegionOptions.Load(storage);
                options.ResetToDefaults();
                control.Checked = options.Enabled;
            }
        }

        /// <summary>
        /// Returns null when the visualizer is not a check box, and each quick-setting handler then
        /// returns without doing anything.
        /// </summary>
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
        }

        /// <summary>
        /// Loads the stored options and changes only Enabled, so that the colors and the name flag
        /// keep their stored values when saved back.
        /// </summary>
        void ehQuickSettingProviderCommitChanges(object sender, DevExpress.CodeRush.Core.QuickSettingProviderCommitChangesEventArgs args)
        {
            DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit control = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (control == null)
            {
                return;
            }
            bool enabled = control.Checked;
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                RegionOptions options = RegionOptions.Load(storage);
                options.Enabled = enabled;
                options.SaveTo(storage);
            }
            // Asks the options system to reload this page's settings by full name once the new
            // value has been written.
            DevExpress.CodeRush.Core.CodeRush.Options.Reload(this.FullName);
        }

        /// <summary>
        /// Syncs the hidden check box with the stored Enabled flag each time the quick-setting
        /// controls are prepared.
        /// </summary>
        void ehPrepareQuickSettingControls(object sender, EventArgs e) {
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(this))
            {
                RegionOptions options = RegionOptions.Load(storage);
                chkQuickEnable.Checked = options.Enabled;
            }
        }

        /// <summary>
        /// Every label and editor follows chkEnabled, and the arrow color also needs
        /// chkShowNameAtTheEnd. For example, Enabled on and name off disables only the arrow
        /// caption and swatch.
        /// </summary>
        void UpdateEnabledContols() {
            bool enabled = chkEnabled.Checked;
            bool showNameAtTheEnd = chkShowNameAtTheEnd.Checked;
            lblCollapsedRegions.Enabled = enabled;
            lblExpandedRegions.Enabled = enabled;
            chkShowNameAtTheEnd.Enabled = enabled;

            lblCollapsedTextColor.Enabled = enabled;
            clrCollapsedText.Enabled = enabled;
            lblCollapsedFillColor.Enabled = enabled;
            clrCollapsedFill.Enabled = enabled;
            lblCollapsedLineColor.Enabled = enabled;
            clrCollapsedLine.Enabled = enabled;

            lblExpandedTextColor.Enabled = enabled;
            clrExpandedText.Enabled = enabled;
            lblExpandedLineColor.Enabled = enabled;
            clrExpandedLine.Enabled = enabled;
            lblExpandedArrowColor.Enabled = enabled & showNameAtTheEnd;
            clrExpandedArrow.Enabled = enabled & showNameAtTheEnd;
        }

        /// <summary>
        /// Setting the check boxes here may not raise CheckedChanged, so which controls are enabled
        /// is refreshed at the end.
        /// </summary>
        void UpdateControls() {
            chkEnabled.Checked = Options.Enabled;
            chkShowNameAtTheEnd.Checked = Options.ShowNameAtTheEnd;

            clrCollapsedLine.Color = Options.CollapsedLineColor;
            clrCollapsedText.Color = Options.CollapsedTextColor;
            clrCollapsedFill.Color = Options.CollapsedFillColor;
            clrExpandedLine.Color = Options.ExpandedLineColor;
            clrExpandedText.Color = Options.ExpandedTextColor;
            clrExpandedArrow.Color = Options.ExpandedArrowColor;
            UpdateEnabledContols();
        }

        /// <summary>
        /// Copies only the two check-box states into Options and reads none of the swatch colors.
        /// </summary>
        void UpdateOptions() {
            Options.Enabled = chkEnabled.Checked;
            Options.ShowNameAtTheEnd = chkShowNameAtTheEnd.Checked;
        }

        /// <summary>
        /// On first access the getter loads from the page's Storage and disposes that storage
        /// object straight after. Later reads return the same object, which the prepare and
        /// options-changed handlers refill in place.
        /// </summary>
        RegionOptions Options {
            get {
                if (_Options == null)
                {
                    using (DevExpress.CodeRush.Core.DecoupledStorage storage = Storage)
                    {
                        _Options = RegionOptions.Load(storage);
                    }
                }
                return _Options;
            }
        }

        /// <summary>
        /// The check-box states are copied into Options before saving, so the saved values match
        /// what the page shows.
        /// </summary>
        private void OptRegionPainting_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e) {
            UpdateOptions();
            Options.SaveTo(e.Storage);
        }

        /// <summary>
        /// Refills the cached options from the storage passed in, then repaints the controls, so
        /// the page opens showing stored values.
        /// </summary>
        private void OptRegionPainting_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs e) {
            Options.LoadFrom(e.Storage);
            UpdateControls();
        }

        /// <summary>
        /// Resets the in-memory options only; nothing reaches storage until the next commit.
        /// </summary>
        private void OptRegionPainting_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs e) {
            Options.ResetToDefaults();
            UpdateControls();
        }

        /// <summary>
        /// Shared by both visible check boxes, so toggling either one re-evaluates all enabled
        /// states, including the arrow color's two-flag rule.
        /// </summary>
        private void CheckedChanged(object sender, EventArgs e) {
            UpdateEnabledContols();
        }
    }
}
