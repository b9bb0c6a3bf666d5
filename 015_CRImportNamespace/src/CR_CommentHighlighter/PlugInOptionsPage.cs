using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;

namespace CR_CommentHighlighter {
    [UserLevel(UserLevel.Advanced)]
    public class PlugInOptionsPage : OptionsPage {
        #region Storage Access APIs (3)
        /// <summary>
        /// Opens storage using the same category and page name this page reports, so other code can
        /// read the settings CommitChanges writes without creating the page.
        /// </summary>
        public static DecoupledStorage Storage {
            get { 
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category {
            get {
                return GetCategory();
            }
        }
        public override string PageName {
            get {
                return GetPageName();
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// Section and key names used by both reading and writing. Changing one leaves values saved
        /// under the old key unread, so reads fall back to their defaults.
        /// </summary>
        internal const string STR_General = "General";
        internal const string STR_Enabled = "Enabled";
        internal const string STR_UseColors = "UseColors";
        internal const string STR_KeywordColor = "KeywordColor";
        internal const string STR_TextColor = "TextColor";
        #endregion
        #region Default Settings
        /// <summary>
        /// Used both as the read default and by RestoreDefaults, so a fresh install and a reset
        /// agree that highlighting starts off.
        /// </summary>
        internal const bool _DefaultEnabled = false;
        #endregion
        #region Component Designer generated code
        private System.ComponentModel.Container components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUseContrast;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUseColors;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private DevExpress.CodeRush.UserControls.ColorSwatch colorKeyword;
        private DevExpress.CodeRush.UserControls.ColorSwatch colorText;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlPreview;
        private Panel pnlControls;
        #endregion

        #region (private) void Initialize()
        protected override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region Category Constants
        public static string GetCategory()
        {
            return @"Editor\Painting";
        }
        public static string GetPageName()
        {
            return "Comment Highlighter";
        }
        #endregion
        #region UI handling
        #region OnPreparePage
        /// <summary>
        /// Defaults on read are disabled, contrast mode, red keyword and blue text, matching
        /// RestoreDefaults. Setting Checked may already fire UpdateUI through CheckedChanged. The
        /// final call makes sure the enabled states match even if no value changed.
        /// </summary>
        private void OnPreparePage(OptionsPageStorageEventArgs ea)
        {
            chkEnabled.Checked = ea.Storage.ReadBoolean(STR_General, STR_Enabled, _DefaultEnabled);
            rbUseColors.Checked = ea.Storage.ReadBoolean(STR_General, STR_UseColors, false);
            colorKeyword.Color = ea.Storage.ReadColor(STR_General, STR_KeywordColor, Color.Red);
            colorText.Color = ea.Storage.ReadColor(STR_General, STR_TextColor, Color.Blue);
            // The two radios share RadioGroupIndex 1, and only UseColors is stored, so the
            // contrast option is derived as its opposite.
            rbUseContrast.Checked = !rbUseColors.Checked;
            UpdateUI();
        }
        #endregion
        #region HandleOptionsChanged
        /// <summary>
        /// Reloads the controls from storage so the page reflects settings changed elsewhere.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            OnPreparePage(ea);
            //-- React to changes in storage
        }
        #endregion
        #region CommitChanges
        /// <summary>
        /// Only four values are written. The contrast choice needs no key because it is the
        /// opposite of UseColors.
        /// </summary>
        private void OptCommentHighlighter_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            ea.Storage.WriteBoolean(STR_General, STR_Enabled, chkEnabled.Checked);
            ea.Storage.WriteBoolean(STR_General, STR_UseColors, rbUseColors.Checked);
            ea.Storage.WriteColor(STR_General, STR_KeywordColor, colorKeyword.Color);
            ea.Storage.WriteColor(STR_General, STR_TextColor, colorText.Color);
        }
        #endregion
        #region PreparePage
        private void OptCommentHighlighter_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            OnPreparePage(ea);
        }
        #endregion
        #region RestoreDefaults
        // Called from the content page's own Restore Defaults button, or
        // when user opts to default all settings in all pages.
        private void OptCommentHighlighter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the controls change here. Storage is updated only when CommitChanges runs.
            // Checking the contrast radio clears UseColors through the shared radio group.
            this.chkEnabled.Checked = _DefaultEnabled;
            rbUseContrast.Checked = true;
            this.colorKeyword.Color = Color.Red;
            this.colorText.Color = Color.Blue;
        }
        #endregion

        #endregion
        #region (public static) void Show()
        public static void Show()
        {
            // Opens the Options dialog at this page, using the path Editor\Painting\Comment
            // Highlighter built by FullPath.
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion
        #region (public static) string FullPath
        public static string FullPath
        {
            get
            {
                return GetCategory() + @"\" + GetPageName();
            }
        }
        #endregion

        #region (constructor)
        public PlugInOptionsPage()
            : base()
        {
            //-- Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }
        #endregion
        #region (overridden) void Dispose(bool disposing)
        // IDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// All three check controls share chkEnabled_CheckedChanged, and both swatches share
        /// colorKeyword_ColorChange. The controls panel is docked to the top at 137 px high, and
        /// the preview fills the rest of the page.
        /// </summary>
        private void InitializeComponent() {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbUseContrast = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbUseColors = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.colorKeyword = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.colorText = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.pnlControls = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseContrast.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseColors.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorKeyword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPreview)).BeginInit();
            this.pnlControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(3, 3);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(137, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // rbUseContrast
            // 
            this.rbUseContrast.Location = new System.Drawing.Point(3, 27);
            this.rbUseContrast.Name = "rbUseContrast";
            this.rbUseContrast.Properties.Caption = "Adjust contrast";
            this.rbUseContrast.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbUseContrast.Properties.RadioGroupIndex = 1;
            this.rbUseContrast.Size = new System.Drawing.Size(182, 18);
            this.rbUseContrast.TabIndex = 1;
            this.rbUseContrast.TabStop = false;
            this.rbUseContrast.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // rbUseColors
            // 
            this.rbUseColors.Location = new System.Drawing.Point(3, 51);
            this.rbUseColors.Name = "rbUseColors";
            this.rbUseColors.Properties.Caption = "Use specific colors";
            this.rbUseColors.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbUseColors.Properties.RadioGroupIndex = 1;
            this.rbUseColors.Size = new System.Drawing.Size(182, 18);
            this.rbUseColors.TabIndex = 2;
            this.rbUseColors.TabStop = false;
            this.rbUseColors.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Keyword:";
            // 
            // colorKeyword
            // 
            this.colorKeyword.Color = System.Drawing.Color.Red;
            this.colorKeyword.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorKeyword.DropDownOnMouseHover = false;
            this.colorKeyword.InternalCloseOnLostFocus = true;
            this.colorKeyword.InternalCloseOnOuterMouseClick = true;
            this.colorKeyword.Location = new System.Drawing.Point(132, 79);
            this.colorKeyword.Name = "colorKeyword";
            this.colorKeyword.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorKeyword.Properties.PopupSizeable = false;
            this.colorKeyword.Properties.ShowPopupCloseButton = false;
            this.colorKeyword.ShowColorName = false;
            this.colorKeyword.Size = new System.Drawing.Size(152, 20);
            this.colorKeyword.TabIndex = 4;
            this.colorKeyword.ToolTip = null;
            this.colorKeyword.ColorChange += new System.EventHandler(this.colorKeyword_ColorChange);
            // 
            // colorText
            // 
            this.colorText.Color = System.Drawing.Color.Blue;
            this.colorText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorText.DropDownOnMouseHover = false;
            this.colorText.InternalCloseOnLostFocus = true;
            this.colorText.InternalCloseOnOuterMouseClick = true;
            this.colorText.Location = new System.Drawing.Point(132, 105);
            this.colorText.Name = "colorText";
            this.colorText.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorText.Properties.PopupSizeable = false;
            this.colorText.Properties.ShowPopupCloseButton = false;
            this.colorText.ShowColorName = false;
            this.colorText.Size = new System.Drawing.Size(152, 20);
            this.colorText.TabIndex = 6;
            this.colorText.ToolTip = null;
            this.colorText.ColorChange += new System.EventHandler(this.colorKeyword_ColorChange);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(41, 108);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Comment text:";
            // 
            // pnlPreview
            // 
            this.pnlPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPreview.Location = new System.Drawing.Point(0, 137);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(530, 343);
            this.pnlPreview.TabIndex = 7;
            this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.chkEnabled);
            this.pnlControls.Controls.Add(this.rbUseContrast);
            this.pnlControls.Controls.Add(this.colorText);
            this.pnlControls.Controls.Add(this.rbUseColors);
            this.pnlControls.Controls.Add(this.label2);
            this.pnlControls.Controls.Add(this.label1);
            this.pnlControls.Controls.Add(this.colorKeyword);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(530, 137);
            this.pnlControls.TabIndex = 8;
            // 
            // PlugInOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.pnlControls);
            this.Name = "PlugInOptionsPage";
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCommentHighlighter_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCommentHighlighter_RestoreDefaults);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCommentHighlighter_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseContrast.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbUseColors.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorKeyword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPreview)).EndInit();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion



        private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
            UpdateUI();
        }

        /// <summary>
        /// For example, with Enabled checked and contrast selected, both radios and the preview are
        /// enabled, while the swatches and their labels are disabled. Unchecking Enabled disables
        /// everything, and the preview then paints nothing.
        /// </summary>
        private void UpdateUI() {
            bool enabled = this.chkEnabled.Checked;
            this.rbUseContrast.Enabled = enabled;
            this.rbUseColors.Enabled = enabled;
            this.colorKeyword.Enabled = enabled && rbUseColors.Checked;
            this.colorText.Enabled = enabled && rbUseColors.Checked;
            this.label1.Enabled = enabled && rbUseColors.Checked;
            this.label2.Enabled = enabled && rbUseColors.Checked;
            this.pnlPreview.Enabled = enabled;
            this.pnlPreview.Invalidate();
        }

        private void pnlPreview_Paint(object sender, PaintEventArgs e) {
            // A disabled preview is left blank, so turning the feature off clears the sample text.
            if (this.pnlPreview.Enabled) {
                Font plainFont = CodeRush.VSSettings.Font,
                    boldFont = new Font(plainFont, FontStyle.Bold);
                Color clrKeyword, clrComment;
                if (rbUseColors.Checked) {
                    clrKeyword = this.colorKeyword.Color;
                    clrComment = this.colorText.Color;
                } else {
                    // Contrast mode takes the comment color from the Visual Studio settings and
                    // derives the keyword color by shifting its brightness by 50.
                    clrComment = CodeRush.VSSettings.Comment.ForegroundColor;
                    clrKeyword = CodeRush.Color.AdjustBrightness(clrComment, 50);
                }
                string firstPart = "TODO",
                       secondPart = "- add additional options to this page";
                SizeF firstSize = e.Graphics.MeasureString(firstPart, boldFont),
                      secondSize = e.Graphics.MeasureString(firstPart + secondPart, plainFont);
                float left = (this.pnlPreview.Width - secondSize.Width) / 2f,
                      top = (this.pnlPreview.Height - secondSize.Height) / 2f;
                PointF pt = new PointF(left, top);
                PointF ptSecond = new PointF(left + firstSize.Width, top);
                // Brushes are disposed as soon as they are drawn. The bold font is disposed at the
                // end because it was created here, but the plain font comes from the settings and
                // is left alone.
                using (Brush kwBrush = new SolidBrush(clrKeyword)) {
                    e.Graphics.DrawString(firstPart, boldFont, kwBrush, pt);
                }
                using (Brush commentBrush = new SolidBrush(clrComment)) {
                    e.Graphics.DrawString(secondPart, plainFont, commentBrush, ptSecond);
                }
                boldFont.Dispose();
            }
        }

        /// <summary>
        /// Both swatches share this handler. A color change only needs a repaint, because enabled
        /// states do not depend on the colors.
        /// </summary>
        private void colorKeyword_ColorChange(object sender, EventArgs e) {
            this.pnlPreview.Invalidate();
        }

    }
}
