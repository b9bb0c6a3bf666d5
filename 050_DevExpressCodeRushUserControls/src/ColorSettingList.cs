/*
 * Shows the color settings of one group in a list, with a header row for each name prefix, and
 * lets the user give the selected setting either its default bound Visual Studio color or a custom
 * color. EndInit loads the group from CodeRush.Color by BindingGroup and finds the enclosing
 * OptionsPage. It then forwards that page's prepare, commit, cancel and restore-defaults events to
 * the group. Edits go from the radio buttons and swatch into the selected ColorSetting, then back
 * to the controls through TransferToControls, and ColorChanged is raised after each one. The
 * shared _Updating flag keeps these round trips from re-entering one another.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace DevExpress.CodeRush.UserControls
{
    public class ColorSettingList : XtraUserControl, ISupportInitialize
    {
        OptionsPage _OptionsPage;
        ColorSettingGroup _Colors;
        /// <summary>
        /// Set while this control writes to its editors, to the list or to a setting, so that the
        /// change events those writes raise return early instead of looping back.
        /// </summary>
        bool _Updating;
        ColorSwatch clrswCustomColor;
        CheckEdit rbCustomColor;
        CheckEdit rbUseVSColor;
        SplitterControl splitter;
        PanelControl rightPanel;
        ListBoxControl lbColors;

        public ColorSettingList()
        {
            InitializeComponent();
            // The event keeps a reference to this control until Dispose removes the handler.
            EventNexus.ColorSettingsChanged += ehColorSettingsChanged;
        }

        public event EventHandler ColorChanged;

        void InitializeComponent()
        {
            this.clrswCustomColor = new ColorSwatch();
            this.rbCustomColor = new CheckEdit();
            this.rbUseVSColor = new CheckEdit();
            this.lbColors = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.splitter = new SplitterControl();
            this.rightPanel = new PanelControl();

            ((System.ComponentModel.ISupportInitialize)(this.clrswCustomColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCustomColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseVSColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbColors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightPanel)).BeginInit();
            this.rightPanel.SuspendLayout();
            this.SuspendLayout();
            this.clrswCustomColor.Color = System.Drawing.SystemColors.Control;
            this.clrswCustomColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrswCustomColor.DropDownOnMouseHover = false;
            this.clrswCustomColor.InternalCloseOnLostFocus = true;
            this.clrswCustomColor.InternalCloseOnOuterMouseClick = true;
            this.clrswCustomColor.Location = new System.Drawing.Point(106, 29);
            this.clrswCustomColor.Name = "clrswCustomColor";
            this.clrswCustomColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrswCustomColor.Properties.PopupSizeable = false;
            this.clrswCustomColor.Properties.ShowPopupCloseButton = false;
            this.clrswCustomColor.ShowColorName = false;
            this.clrswCustomColor.Size = new System.Drawing.Size(152, 20);
            this.clrswCustomColor.TabIndex = 8;
            this.clrswCustomColor.ToolTip = null;
            this.clrswCustomColor.ColorChange += new System.EventHandler(this.clrswCustomColor_ColorChange);

            this.rbCustomColor.Location = new System.Drawing.Point(5, 30);
            this.rbCustomColor.Name = "rbCustomColor";
            this.rbCustomColor.Properties.AutoWidth = true;
            this.rbCustomColor.Properties.Caption = "Custom color:";
            this.rbCustomColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbCustomColor.Properties.RadioGroupIndex = 0;
            this.rbCustomColor.Size = new System.Drawing.Size(89, 19);
            this.rbCustomColor.TabIndex = 7;
            this.rbCustomColor.TabStop = false;
            this.rbCustomColor.CheckedChanged += new System.EventHandler(this.rbColor_CheckedChanged);

            this.rbUseVSColor.Location = new System.Drawing.Point(5, 5);
            this.rbUseVSColor.Name = "rbUseVSColor";
            this.rbUseVSColor.Properties.AutoWidth = true;
            this.rbUseVSColor.Properties.Caption = "Use color from Visual Studio settings";
            this.rbUseVSColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbUseVSColor.Properties.RadioGroupIndex = 0;
            this.rbUseVSColor.Size = new System.Drawing.Size(196, 19);
            this.rbUseVSColor.TabIndex = 6;
            this.rbUseVSColor.TabStop = false;
            this.rbUseVSColor.CheckedChanged += new System.EventHandler(this.rbColor_CheckedChanged);

            this.lbColors.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbColors.Location = new System.Drawing.Point(0, 0);
            this.lbColors.Name = "lbColors";
            this.lbColors.Size = new System.Drawing.Size(143, 210);
            this.lbColors.TabIndex = 5;
            this.lbColors.SelectedIndexChanged += new System.EventHandler(this.lbColors_SelectedIndexChanged);
            this.lbColors.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lbColors_DrawItem);

            this.splitter.Location = new System.Drawing.Point(143, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(12, 210);
            this.splitter.TabIndex = 9;
            this.splitter.TabStop = false;
            this.rightPanel.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rightPanel.Controls.Add(this.rbUseVSColor);
            this.rightPanel.Controls.Add(this.rbCustomColor);
            this.rightPanel.Controls.Add(this.clrswCustomColor);
            this.rightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightPanel.Location = new System.Drawing.Point(155, 0);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Size = new System.Drawing.Size(263, 210);
            this.rightPanel.TabIndex = 10;
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.lbColors);
            this.Name = "ColorSettingList";
            this.Size = new System.Drawing.Size(418, 210);
            ((System.ComponentModel.ISupportInitialize)(this.clrswCustomColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCustomColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseVSColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbColors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightPanel)).EndInit();
            this.rightPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs when the options page is prepared; the group readies its settings and listeners are
        /// told to pick up the current colors.
        /// </summary>
        void options_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            if (Colors == null)
                return;
            Colors.OnPrepareOptionsPage();
            OnColorChanged(EventArgs.Empty);
        }

        void options_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            if (Colors == null)
                return;
            Colors.CommitChanges();
        }

        void options_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            if (Colors == null)
                return;
            Colors.RestoreDefaults();
            OnColorChanged(EventArgs.Empty);
        }

        void options_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            if (Colors == null)
                return;
            Colors.CancelChanges();
        }

        /// <summary>
        /// Ignores changes made while this control is writing, and changes in any group whose name
        /// differs from PageName.
        /// </summary>
        void ehColorSettingsChanged(ColorSettingsChangedEventArgs ea)
        {
            if (_Updating || ea.Group == null || ea.Group.Name != this.PageName)
                return;
            TransferToControls(lbColors.SelectedItem as ColorSetting);
            OnColorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// _Updating is held only during the write, so a change notification raised by the setting
        /// does not refresh the controls mid-write; the refresh follows once the flag is clear.
        /// </summary>
        void clrswCustomColor_ColorChange(object sender, EventArgs e)
        {
            if (_Updating)
                return;
            ColorSetting color = lbColors.SelectedItem as ColorSetting;
            if (color == null)
                return;
            try
            {
                _Updating = true;
                color.Color = clrswCustomColor.Color;
            }
            finally
            {
                _Updating = false;
            }
            TransferToControls(color);
            OnColorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Both radio buttons share this handler, and the new state is read from
        /// rbUseVSColor.Checked, so the result is the same whichever button raised it.
        /// </summary>
        void rbColor_CheckedChanged(object sender, EventArgs e)
        {
            ColorSetting color = lbColors.SelectedItem as ColorSetting;
            if (color == null || _Updating)
                return;
            try
            {
                _Updating = true;
                if (rbUseVSColor.Checked)
                {
                    if (DevExpress.CodeRush.Core.CodeRush.Color != null)
                    {
                        // Looks up the default binding named by the setting; if it is not found,
                        // or CodeRush.Color is null, the setting keeps its current binding.
                        ColorSetting binding = DevExpress.CodeRush.Core.CodeRush.Color.GetColorSetting(color.DefaultBindingGroup, color.DefaultBindingColorSetting);
                        if (binding != null)
                            color.Binding = binding;
                    }
                }
                else
                {
                    // When switching to a custom color, the color currently supplied by the
                    // binding becomes the starting custom color before the binding is dropped.
                    if (color.Binding != null)
                        color.Color = color.Binding.Color;
                    color.Binding = null;
                }
                clrswCustomColor.Enabled = rbCustomColor.Checked;
            }
            finally
            {
                _Updating = false;
            }
            TransferToControls(color);
            OnColorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Header rows are strings, not ColorSetting; selecting one moves the selection down a row
        /// to its first setting, unless the header is the last row. That move fires this handler
        /// again with a setting selected.
        /// </summary>
        void lbColors_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_Updating || lbColors.SelectedIndex < 0)
                return;
            ColorSetting color = lbColors.SelectedItem as ColorSetting;
            if (color == null)
            {
                if (lbColors.SelectedIndex < lbColors.Items.Count - 1)
                    lbColors.SelectedIndex++;
                return;
            }
            TransferToControls(color);
            OnColorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Items are either group-name strings, drawn as gradient headers, or ColorSetting entries,
        /// drawn indented.
        /// </summary>
        void lbColors_DrawItem(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
        {
            if (e.Item is string)
            {
                DrawGroup((string)e.Item, e);
                return;
            }
            DrawSetting(e.Item as ColorSetting, e);
        }

        void DrawSetting(ColorSetting color, ListBoxDrawItemEventArgs e)
        {
            if (color == null || e == null)
                return;
            e.Handled = true;
            using (Brush bk = new SolidBrush(lbColors.BackColor))
            {
                e.Graphics.FillRectangle(bk, e.Bounds);
            }
            Rectangle r = e.Bounds;
            // Indents the setting's text and selection background by 15 pixels, so that settings
            // sit under their header while the left strip keeps the plain list background.
            r.X += 15;
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), r);
            e.Graphics.DrawString(color.Description, lbColors.Font, e.Appearance.GetForeBrush(e.Cache), r);
        }

        void DrawGroup(string group, ListBoxDrawItemEventArgs e)
        {
            e.Handled = true;
            // The gradient runs at angle 0, from the look-and-feel highlight color on the left to
            // the list background on the right.
            Color sBackColor = LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
            using (Brush topBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, sBackColor, lbColors.BackColor, 0.0f))
                e.Graphics.FillRectangle(topBrush, e.Bounds);
            Color sForeColor = LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.HighlightText);
            using (Brush bkBrush = new SolidBrush(sForeColor))
                e.Graphics.DrawString(group, lbColors.Font, bkBrush, e.Bounds);
        }

        /// <summary>
        /// The Visual Studio radio is chosen only when the setting is bound to its own default
        /// binding; a binding to any other setting shows as custom. _Updating makes the radio and
        /// swatch events raised here return early.
        /// </summary>
        void TransferToControls(ColorSetting color)
        {
            if (color == null || _Updating)
                return;
            _Updating = true;
            try
            {
                if (UseVsColor(color))
                    rbUseVSColor.Checked = true;
                else
                    rbCustomColor.Checked = true;
                clrswCustomColor.Enabled = !rbUseVSColor.Checked;
                clrswCustomColor.Color = color.Color;
            }
            finally
            {
                _Updating = false;
            }
        }

        bool UseVsColor(ColorSetting color)
        {
            return IsDefaultBinding(color, color.Binding);
        }

        /// <summary>
        /// Matches by setting name and parent group name, so a binding to a setting with the right
        /// name in another group does not count.
        /// </summary>
        bool IsDefaultBinding(ColorSetting setting, ColorSetting binding)
        {
            if (binding == null)
                return false;
            return binding.Name == setting.DefaultBindingColorSetting
                && binding.ParentGroup != null
                && binding.ParentGroup.Name == setting.DefaultBindingGroup;
        }

        /// <summary>
        /// Walks up the parent chain to the nearest OptionsPage, or returns null if there is none.
        /// </summary>
        OptionsPage GetParentOptionsPage(Control parent)
        {
            while (parent != null)
            {
                if (parent is OptionsPage)
                    return (OptionsPage)parent;
                parent = parent.Parent;
            }
            return null;
        }

        void UnbindOptionPageEvents(OptionsPage optionsPage)
        {
            if (optionsPage == null)
                return;
            optionsPage.CommitChanges -= new OptionsPage.CommitChangesEventHandler(options_CommitChanges);
            optionsPage.PreparePage -= new OptionsPage.PreparePageEventHandler(options_PreparePage);
            optionsPage.CancelChanges -= new OptionsPage.CancelChangesEventHandler(options_CancelChanges);
            optionsPage.RestoreDefaults -= new OptionsPage.RestoreDefaultsEventHandler(options_RestoreDefaults);
        }

        void BindOptionPageEvents(OptionsPage optionsPage)
        {
            if (optionsPage == null)
                return;
            optionsPage.CommitChanges += new OptionsPage.CommitChangesEventHandler(options_CommitChanges);
            optionsPage.PreparePage += new OptionsPage.PreparePageEventHandler(options_PreparePage);
            optionsPage.CancelChanges += new OptionsPage.CancelChangesEventHandler(options_CancelChanges);
            optionsPage.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(options_RestoreDefaults);
        }

        protected virtual void OnColorChanged(EventArgs e)
        {
            EventHandler handler = ColorChanged;
            if (handler != null) handler(this, e);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
        }

        /// <summary>
        /// BindingGroup must be set before this runs. The group is loaded only when Colors is still
        /// null and CodeRush.Color is available, and the page is found through Parent, so the
        /// control must already be placed on it.
        /// </summary>
        public void EndInit()
        {
            if (Colors == null && DevExpress.CodeRush.Core.CodeRush.Color != null)
                Colors = DevExpress.CodeRush.Core.CodeRush.Color.GetColorSettingGroup(BindingGroup);
            if (OptionsPage == null)
                OptionsPage = GetParentOptionsPage(this.Parent);
        }

        #endregion

        [DefaultValue("")]
        public string PageName { get; set; }

        [DefaultValue("")]
        public string BindingGroup { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColorSettingGroup Colors
        {
            get
            {
                return _Colors;
            }
            // Rebuilds the list as one header string per distinct prefix, in the order the
            // prefixes first appear, each followed by its settings. For example, names A.x, B.y
            // and A.z give the rows A, A.x, A.z, B, B.y.
            set
            {
                _Updating = true;
                try
                {
                    lbColors.Items.Clear();
                    _Colors = value;
                    if (_Colors != null)
                    {
                        var groups = _Colors.Select(SelectColorGroup).Distinct();
                        var groupSettings = _Colors.ToLookup(SelectColorGroup);
                        foreach (string group in groups)
                        {
                            lbColors.Items.Add(group);
                            foreach (ColorSetting setting in groupSettings[group])
                            {
                                lbColors.Items.Add(setting);
                            }
                        }
                    }
                }
                finally
                {
                    _Updating = false;
                }
                // Row 1 is the first setting under the first header; it is selected after
                // _Updating clears, so the selection handler loads that setting into the controls.
                lbColors.SelectedIndex = 1;
            }
        }

        public ColorSetting SelectedColorSetting
        {
            get { return lbColors.SelectedItem as ColorSetting; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OptionsPage OptionsPage
        {
            get { return _OptionsPage; }
            // Moves the four page subscriptions from the old page to the new one and takes
            // PageName from it. ehColorSettingsChanged compares group names against that PageName.
            set
            {
                if (_OptionsPage == value)
                    return;
                UnbindOptionPageEvents(_OptionsPage);
                _OptionsPage = value;
                if (_OptionsPage != null)
                    PageName = _OptionsPage.PageName;
                BindOptionPageEvents(_OptionsPage);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null through the property unsubscribes from the current page's events.
                OptionsPage = null;
                EventNexus.ColorSettingsChanged -= ehColorSettingsChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The group key is the name up to the first dot, so Editor.Caret gives Editor; null
        /// settings and names without a dot fall under an empty key.
        /// </summary>
        private string SelectColorGroup(ColorSetting color)
        {
            if (color == null)
                return string.Empty;

            int index = color.Name.IndexOf(".");
            if (index == -1)
                return string.Empty;
            return color.Name.Substring(0, index);
        }
    }
}
