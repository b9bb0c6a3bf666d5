/*
 * Backs an options page that edits how XML doc comments are painted: a master enable flag, a
 * master background color, and a font name, color and style for each tag. All edits go into one
 * lazily created Setting object and reach storage only when the page commits; PreparePage and
 * HandleOptionsChanged reload it and copy it into the controls. A shared innerChange flag stops
 * the change handlers from writing values back while the code itself is filling controls. Every
 * edit invalidates a preview panel that paints fixed sample doc comment rows built on the same
 * Setting. A separate quick-setting provider reads and writes only the Enabled flag through its
 * own short-lived Setting instances.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.CodeRush.UserControls;

namespace CR_XmlDocCommentPainter
{
    [UserLevel(UserLevel.Novice)]
    [QuickSettingsSupported]
    public partial class OptXmlCommentPainter : OptionsPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Sample rows for the preview, created in InitializeRows; pnlPreview_Paint uses it, so
        /// Initialize must run before the first paint.
        /// </summary>
        private DocCommentRowCollection _DocCommentRowCollection;

        private Setting _Setting;
        /// <summary>
        /// Created on first access, so every member of the page shares one instance from then on.
        /// </summary>
        private Setting Setting
        {
            get
            {
                if (_Setting == null)
                    _Setting = new Setting();
                return _Setting;
            }
        }

        /// <summary>
        /// Cleared on the first font load, so the installed font families are listed at most once
        /// per page instance.
        /// </summary>
        private bool _NeedToLoadFonts = true;
        /// <summary>
        /// True while code is pushing Setting values into controls; each change handler returns
        /// early so that filling does not write back into Setting or the selected tag.
        /// </summary>
        private bool innerChange;

        public OptXmlCommentPainter()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the preview rows first because they capture the page's Setting, then wires the
        /// quick-setting provider.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            InitializeRows();
            InitializeQuickSettingProvider();
        }

        public static string GetCategory()
        {
            return "Editor" + @"\" + "Painting";
        }

        public static string GetPageName()
        {
            return "XML Doc Comments";
        }

        public static UserLevel GetLevel()
        {
            return CodeRush.Options.GetLevel(typeof(OptXmlCommentPainter));
        }

        /// <summary>
        /// Resolves storage by the same category and page name that the Category and PageName
        /// overrides report.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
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
        /// <summary>
        /// The page's hidden chkQuickEnable check box serves as the visualizer that the three
        /// handlers below read or set.
        /// </summary>
        private void InitializeQuickSettingProvider()
        {
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
            QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
            QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 10;
        }

        /// <summary>
        /// Loads the stored setting, resets it to defaults in memory and shows the default Enabled
        /// value in the check box; nothing is saved here.
        /// </summary>
        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            CheckEdit check = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (check == null)
                return;
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                Setting setting = new Setting();
                setting.Load(storage);
                setting.RestoreDefaults();
                check.Checked = setting.Enabled;
            }
        }

        /// <summary>
        /// Returns null when the visualizer is not a CheckEdit, and each caller then does nothing.
        /// </summary>
        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;
        }

        /// <summary>
        /// Loads a fresh Setting from storage rather than using the page's cached one, changes only
        /// Enabled and saves it, so other unsaved page edits are not written.
        /// </summary>
        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit check = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (check == null)
                return;
            bool isChecked = check.Checked;
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                Setting setting = new Setting();
                setting.Load(storage);
                setting.Enabled = isChecked;
                setting.Save(storage);
            }
            // Asks the options system to reload this page's options so consumers see the new
            // Enabled value.
            CodeRush.Options.Reload(this.FullName);
        }

        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                Setting setting = new Setting();
                setting.Load(storage);
                chkQuickEnable.Checked = setting.Enabled;
            }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The numbers and texts are fixed sample data for the preview only; the collection holds
        /// the page's Setting so painting reflects current edits.
        /// </summary>
        private void InitializeRows()
        {
            _DocCommentRowCollection = new DocCommentRowCollection(Setting);
            _DocCommentRowCollection.Add(30, "summary", "GetBestFitWidth", @"This method calculates the ideal width to fit the wrapped text within the given height.");
            _DocCommentRowCollection.Add(67, "param", "text", @"The text to wrap.");
            _DocCommentRowCollection.Add(67, "param", "visibleWidth", @"The width visible on screen (in pixels) when the left most column is one. Note that this method could return a width larger than this value if the text to wrap was simply too long to fit onscreen.");
            _DocCommentRowCollection.Add(67, "param", "maxHeight", @"The maximum height available in pixels. Note that this method could return a width larger than this value if the text to wrap was simply too long to fit onscreen.");
            _DocCommentRowCollection.Add(68, "param", "height", @"The height of the wrapped text when the ideal width is available.");
            _DocCommentRowCollection.Add(81, "returns", "int", @"Returns the ideal width necessary to fit the wrapped text.");
            _DocCommentRowCollection.Add(0, "remarks", "Remarks", @"This method calls _Graphics.MeasureString() in the performance of its calculation, so be sure to initialize _Graphics before calling. Also, we found that MeasureString performed more reliably than MeasureCharacterRange, which had problems delivering accurate results with some wrapped strings.");
        }
        /// <summary>
        /// Clearing the flag before filling means a failure while adding items is not retried;
        /// BeginUpdate and EndUpdate in finally batch the additions and always end the update.
        /// </summary>
        private void LoadFontsIfNeeded()
        {
            if (_NeedToLoadFonts)
            {
                _NeedToLoadFonts = false;
                cmbNameFont.Properties.Items.BeginUpdate();
                try
                {
                    cmbNameFont.Properties.Items.Clear();
                    foreach (FontFamily fontFamily in FontFamily.Families)
                    {
                        cmbNameFont.Properties.Items.Add(fontFamily.Name);
                    }
                }
                finally
                {
                    cmbNameFont.Properties.Items.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Lists the tag setting objects themselves, so the selected item is the TagSetting that
        /// the handlers edit in place.
        /// </summary>
        private void LoadTags()
        {
            lstTags.Items.Clear();
            foreach (TagSetting tag in Setting.Tags)
            {
                lstTags.Items.Add(tag);
            }
        }
        /// <summary>
        /// Linear search on the item text; returns -1 when no item matches, for example when a tag
        /// names a font that is not installed.
        /// </summary>
        private int GetSelectedIndex(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ComboBoxItemCollection items, string name)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ToString() == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Loads the font list first so the tag's font name can be found by index; with a null tag
        /// nothing changes.
        /// </summary>
        private void FillTagControls(TagSetting tag)
        {
            if (tag == null)
                return;

            LoadFontsIfNeeded();
            cmbNameFont.SelectedIndex = GetSelectedIndex(cmbNameFont.Properties.Items, tag.FontName);
            clrFontColor.Color = tag.TextColor;
            // Only the exact Bold, Regular and Italic values select a radio; any combined style
            // leaves the radios as they were.
            switch (tag.FontStyle)
            {
                case FontStyle.Bold:
                    rbnBoldStyle.Checked = true;
                    break;
                case FontStyle.Regular:
                    rbnRegularStyle.Checked = true;
                    break;
                case FontStyle.Italic:
                    rbnItalicStyle.Checked = true;
                    break;
            }
        }
        /// <summary>
        /// Callers must accept that the tag controls show whatever item is selected at call time,
        /// which may be none yet.
        /// </summary>
        private void SettingToControls()
        {
            innerChange = true;
            try
            {
                chkEnabled.Checked = Setting.Enabled;
                clrBackground.Color = Setting.MasterBackgroundColor;
                FillTagControls(lstTags.SelectedItem as TagSetting);
            }
            finally
            {
                innerChange = false;
            }
        }

        /// <summary>
        /// Fills the tag list, loads stored values, copies them to the controls, then selects the
        /// first tag; a selection change runs lstTags_SelectedIndexChanged with innerChange false,
        /// which fills the font controls for that tag.
        /// </summary>
        private void OnPreparePage(OptionsPageStorageEventArgs ea)
        {
            LoadTags();
            Setting.Load(ea.Storage);
            SettingToControls();

            if (lstTags.ItemCount > 0)
            {
                lstTags.SelectedIndex = 0;
            }

            pnlPreview.Invalidate();
        }

        private void OptXmlCommentPainter_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            OnPreparePage(ea);
        }
        /// <summary>
        /// Rerunning the prepare path keeps the page in step when options are changed outside it,
        /// such as after the quick-setting commit reloads them.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            OnPreparePage(ea);
        }
        /// <summary>
        /// Edits made in the page live only in Setting and its tag objects until this save.
        /// </summary>
        private void OptXmlCommentPainter_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            Setting.Save(ea.Storage);
        }
        /// <summary>
        /// Resets the in-memory Setting only; storage changes when the page later commits.
        /// </summary>
        private void OptXmlCommentPainter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            Setting.RestoreDefaults();
            SettingToControls();

            if (lstTags.ItemCount > 0)
            {
                lstTags.SelectedIndex = 0;
            }

            pnlPreview.Invalidate();
        }

        /// <summary>
        /// The args object is disposed right after painting, so it is built anew on each paint.
        /// </summary>
        private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            XmlDocPaintArgs paintArgs = new XmlDocPaintArgs(e.Graphics, pnlPreview);
            // Rows start one pixel in from the top-left and get the panel height less four pixels.
            _DocCommentRowCollection.Paint(paintArgs, new Point(1, 1), pnlPreview.Height - 4, false, 2);
            paintArgs.Dispose();
            paintArgs = null;
        }

        /// <summary>
        /// Fills the font list just before the drop-down opens, so the list exists even if no tag
        /// has been shown yet.
        /// </summary>
        private void cmbNameFont_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (innerChange) return;
            LoadFontsIfNeeded();
        }

        private void pnlPreview_Resize(object sender, System.EventArgs e)
        {
            pnlPreview.Invalidate();
        }

        /// <summary>
        /// Sets innerChange during the fill so the radio, font and color handlers do not copy the
        /// newly shown values back into the tag.
        /// </summary>
        private void lstTags_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            innerChange = true;
            try
            {
                FillTagControls(lstTags.SelectedItem as TagSetting);
            }
            finally
            {
                innerChange = false;
            }
        }

        /// <summary>
        /// No preview repaint here; only the stored Enabled flag changes.
        /// </summary>
        private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            CheckEdit edt = sender as CheckEdit;
            if (edt != null)
                Setting.Enabled = edt.Checked;
        }

        /// <summary>
        /// The background color is global to all tags, so it goes to Setting rather than to the
        /// selected tag.
        /// </summary>
        private void clrBackground_ColorChange(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            Setting.MasterBackgroundColor = clrBackground.Color;
            pnlPreview.Invalidate();
        }

        /// <summary>
        /// Shared by all three style radios; the sender decides which style is written to the
        /// selected tag, and nothing happens when no tag is selected.
        /// </summary>
        private void rbnRegularStyle_CheckedChanged(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            TagSetting tag = lstTags.SelectedItem as TagSetting;
            if (tag == null)
                return;
            if (sender == rbnRegularStyle)
                tag.FontStyle = FontStyle.Regular;
            else if (sender == rbnBoldStyle)
                tag.FontStyle = FontStyle.Bold;
            else if (sender == rbnItalicStyle)
                tag.FontStyle = FontStyle.Italic;
            pnlPreview.Invalidate();
        }

        /// <summary>
        /// Uses the editor text as the font name; the preview is repainted even when no tag is
        /// selected.
        /// </summary>
        private void cmbNameFont_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            TagSetting tag = lstTags.SelectedItem as TagSetting;
            if (tag != null)
                tag.FontName = cmbNameFont.Text;

            pnlPreview.Invalidate();
        }

        private void clrFontColor_ColorChange(object sender, System.EventArgs e)
        {
            if (innerChange) return;
            ColorSwatch clr = sender as ColorSwatch;
            TagSetting tag = lstTags.SelectedItem as TagSetting;
            // Both the sender swatch and a selected tag are needed, otherwise the change is
            // ignored and the preview is not repainted.
            if (clr == null || tag == null)
                return;
            tag.TextColor = clr.Color;

            pnlPreview.Invalidate();
        }
    }
}
