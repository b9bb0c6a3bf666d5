/*
 * Options page under Editor\Painting that edits MemberIconSettings and also feeds a Quick Settings
 * checkbox. PreparePage and HandleOptionsChanged load the stored settings into the controls
 * through ToControls. CommitChanges builds a settings object with FromControls and saves it
 * through Storage, while RestoreDefaults only shows a default instance. The opacity slider runs
 * opposite to the stored value (slider = 255 − IconOpacity), and a small preview repaints on every
 * slider or Enabled change. The Quick Settings path reads and writes only the Enabled key,
 * directly in the page's storage.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.UserControls;

using DevExpress.CodeRush.Core;

namespace CR_MemberIcons
{
    [QuickSettingsSupported()]
    public class OptMemberIcons : OptionsPage
    {
        private TrackBarControl trkMemberIconOpacity;
        /// <summary>
        /// A 16×16 square centred in the preview panel, computed in ToControls and used both as the
        /// sample icon's origin and as the overlay area.
        /// </summary>
        private Rectangle _PreviewRect;
        private PreviewPanel pnlMemberIconPreview;
        private CheckEdit chkEnabled;
        private LabelControl lblOpacity;
        private LabelControl lblPreview;
        private LabelControl lblOpaque;
        private LabelControl lblTransparent;
        private CheckEdit rbnPaintVisibilityIcon;
        private CheckEdit rbnPaintMemberIcon;
        private CheckEdit rbnSmartIconPaint;
        private CheckEdit rbnPaintMemberIconForPublicMembers;
        /// <summary>
        /// Hidden on the page itself; it serves only as the Quick Settings visualizer.
        /// </summary>
        private CheckEdit chkQuickEnable;
        private System.ComponentModel.Container components;

        public OptMemberIcons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Quick Settings provider is wired after the base initialization has run.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            InitializeQuickSettingProvider();
        }

        public static string GetCategory()
        {
            return @"Editor\Painting";
        }

        public static string GetPageName()
        {
            return "Member Icons";
        }

        /// <summary>
        /// Each access calls GetStorage again; MemberIconSettings.LoadFrom and SaveTo dispose the
        /// object they receive.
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

#region Designer generated code - do not modify
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.trkMemberIconOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            this.lblPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblOpaque = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblTransparent = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlMemberIconPreview = new DevExpress.CodeRush.UserControls.PreviewPanel();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintVisibilityIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintMemberIcon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnSmartIconPaint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnPaintMemberIconForPublicMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintVisibilityIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIcon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSmartIconPaint.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIconForPublicMembers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblOpacity
            // 
            this.lblOpacity.Location = new System.Drawing.Point(24, 187);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new System.Drawing.Size(41, 13);
            this.lblOpacity.TabIndex = 5;
            this.lblOpacity.Text = "Opacity:";
            // 
            // trkMemberIconOpacity
            // 
            this.trkMemberIconOpacity.EditValue = null;
            this.trkMemberIconOpacity.Location = new System.Drawing.Point(116, 179);
            this.trkMemberIconOpacity.Name = "trkMemberIconOpacity";
            this.trkMemberIconOpacity.Properties.AllowFocused = false;
            this.trkMemberIconOpacity.Properties.Maximum = 255;
            this.trkMemberIconOpacity.Properties.TickFrequency = 32;
            this.trkMemberIconOpacity.Size = new System.Drawing.Size(275, 45);
            this.trkMemberIconOpacity.TabIndex = 6;
            this.trkMemberIconOpacity.ValueChanged += new System.EventHandler(this.trkMemberIconOpacity_Scroll);
            // 
            // lblPreview
            // 
            this.lblPreview.Location = new System.Drawing.Point(408, 155);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(38, 13);
            this.lblPreview.TabIndex = 7;
            this.lblPreview.Text = "Preview";
            // 
            // lblOpaque
            // 
            this.lblOpaque.Location = new System.Drawing.Point(355, 227);
            this.lblOpaque.Name = "lblOpaque";
            this.lblOpaque.Size = new System.Drawing.Size(36, 13);
            this.lblOpaque.TabIndex = 10;
            this.lblOpaque.Text = "opaque";
            // 
            // lblTransparent
            // 
            this.lblTransparent.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblTransparent.Location = new System.Drawing.Point(116, 227);
            this.lblTransparent.Name = "lblTransparent";
            this.lblTransparent.Size = new System.Drawing.Size(57, 13);
            this.lblTransparent.TabIndex = 9;
            this.lblTransparent.Text = "transparent";
            // 
            // pnlMemberIconPreview
            // 
            this.pnlMemberIconPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlMemberIconPreview.Location = new System.Drawing.Point(406, 175);
            this.pnlMemberIconPreview.Name = "pnlMemberIconPreview";
            this.pnlMemberIconPreview.Size = new System.Drawing.Size(51, 47);
            this.pnlMemberIconPreview.TabIndex = 8;
            this.pnlMemberIconPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlMemberIconPreview_Paint);
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(6, 11);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // rbnPaintVisibilityIcon
            // 
            this.rbnPaintVisibilityIcon.Location = new System.Drawing.Point(24, 40);
            this.rbnPaintVisibilityIcon.Name = "rbnPaintVisibilityIcon";
            this.rbnPaintVisibilityIcon.Properties.Caption = "Always paint visibility icon (private, public, etc.).";
            this.rbnPaintVisibilityIcon.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbnPaintVisibilityIcon.Properties.RadioGroupIndex = 0;
            this.rbnPaintVisibilityIcon.Size = new System.Drawing.Size(454, 18);
            this.rbnPaintVisibilityIcon.TabIndex = 1;
            this.rbnPaintVisibilityIcon.TabStop = false;
            // 
            // rbnPaintMemberIcon
            // 
            this.rbnPaintMemberIcon.Location = new System.Drawing.Point(24, 66);
            this.rbnPaintMemberIcon.Name = "rbnPaintMemberIcon";
            this.rbnPaintMemberIcon.Properties.Caption = "Always paint member icon (method, property, etc.).";
            this.rbnPaintMemberIcon.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbnPaintMemberIcon.Properties.RadioGroupIndex = 0;
            this.rbnPaintMemberIcon.Size = new System.Drawing.Size(448, 18);
            this.rbnPaintMemberIcon.TabIndex = 2;
            this.rbnPaintMemberIcon.TabStop = false;
            // 
            // rbnSmartIconPaint
            // 
            this.rbnSmartIconPaint.Location = new System.Drawing.Point(24, 92);
            this.rbnSmartIconPaint.Name = "rbnSmartIconPaint";
            this.rbnSmartIconPaint.Properties.Caption = "Paint visibility icon if visibility keyword is omitted; otherwise paint member ic" +
                "on.";
            this.rbnSmartIconPaint.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbnSmartIconPaint.Properties.RadioGroupIndex = 0;
            this.rbnSmartIconPaint.Size = new System.Drawing.Size(588, 18);
            this.rbnSmartIconPaint.TabIndex = 3;
            this.rbnSmartIconPaint.TabStop = false;
            // 
            // rbnPaintMemberIconForPublicMembers
            // 
            this.rbnPaintMemberIconForPublicMembers.Location = new System.Drawing.Point(24, 118);
            this.rbnPaintMemberIconForPublicMembers.Name = "rbnPaintMemberIconForPublicMembers";
            this.rbnPaintMemberIconForPublicMembers.Properties.Caption = "Paint member icon if public; paint visibility icon for non-public members.";
            this.rbnPaintMemberIconForPublicMembers.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbnPaintMemberIconForPublicMembers.Properties.RadioGroupIndex = 0;
            this.rbnPaintMemberIconForPublicMembers.Size = new System.Drawing.Size(531, 18);
            this.rbnPaintMemberIconForPublicMembers.TabIndex = 4;
            this.rbnPaintMemberIconForPublicMembers.TabStop = false;
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.Location = new System.Drawing.Point(117, 386);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Properties.Caption = "Member Icons";
            this.chkQuickEnable.Size = new System.Drawing.Size(93, 18);
            this.chkQuickEnable.TabIndex = 11;
            this.chkQuickEnable.Visible = false;
            // 
            // OptMemberIcons
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.rbnPaintMemberIconForPublicMembers);
            this.Controls.Add(this.rbnSmartIconPaint);
            this.Controls.Add(this.rbnPaintMemberIcon);
            this.Controls.Add(this.rbnPaintVisibilityIcon);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.pnlMemberIconPreview);
            this.Controls.Add(this.lblOpaque);
            this.Controls.Add(this.lblTransparent);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.trkMemberIconOpacity);
            this.Controls.Add(this.lblOpacity);
            this.Name = "OptMemberIcons";
            this.Title = "Member Icons";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptPaintingIcons_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptPaintingIcons_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptPaintingIcons_RestoreDefaults);
            this.Load += new System.EventHandler(this.OptMemberIcons_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMemberIconOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintVisibilityIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIcon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnSmartIconPaint.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnPaintMemberIconForPublicMembers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
#endregion
        /// <summary>
        /// Shared by PreparePage and HandleOptionsChanged so both show exactly what storage holds.
        /// </summary>
        private void Reload()
        {
            MemberIconSettings settings = MemberIconSettings.Load();
            ToControls(settings);
        }

        /// <summary>
        /// Re-reads storage whenever the base class reports an options change, replacing any
        /// unsaved edits on the page.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload();
        }

        /// <summary>
        /// chkEnabled itself is never disabled here, so the user can always switch the feature back
        /// on.
        /// </summary>
        private void EnableControls(bool shouldEnable)
        {
            lblOpaque.Enabled = shouldEnable;
            lblOpacity.Enabled = shouldEnable;
            lblPreview.Enabled = shouldEnable;
            trkMemberIconOpacity.Enabled = shouldEnable;
            pnlMemberIconPreview.Enabled = shouldEnable;
            rbnSmartIconPaint.Enabled = shouldEnable;
            rbnPaintMemberIcon.Enabled = shouldEnable;
            rbnPaintVisibilityIcon.Enabled = shouldEnable;
            rbnPaintMemberIconForPublicMembers.Enabled = shouldEnable;
        }

        /// <summary>
        /// chkQuickEnable becomes the visualizer, and the three handlers below receive it back as
        /// args.Visualizer.
        /// </summary>
        private void InitializeQuickSettingProvider()
        {
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;
            QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
            QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
            QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 2;
        }

        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            // A visualizer that is not a CheckEdit is ignored.
            CheckEdit enabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (enabled == null)
                return;
            // Only Enabled is restored on this path; icon style and opacity stay as stored.
            MemberIconSettings defaultSettings = new MemberIconSettings();
            enabled.Checked = defaultSettings.Enabled;
        }

        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;
        }

        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit enabled = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (enabled == null)
                return;
            bool checked_ = enabled.Checked;
            // Writes the same section and key as MemberIconSettings, then asks CodeRush.Options to
            // reload this page's options by FullName so the new flag is picked up.
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                storage.WriteBoolean(@"Preferences", @"Enabled", checked_);
            }
            CodeRush.Options.Reload(FullName);
        }

        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                MemberIconSettings defaults = new MemberIconSettings();
                // A missing key falls back to the default Enabled value, which is true.
                chkQuickEnable.Checked = storage.ReadBoolean(@"Preferences", @"Enabled", defaults.Enabled);
            }
        }

        protected override void Dispose( bool aDisposing )
        {
            if (aDisposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(aDisposing);
        }

        /// <summary>
        /// Each of the four known styles checks exactly one radio button; a style matching none of
        /// them leaves all four unchecked.
        /// </summary>
        private void ToControls(MemberIconSettings settings)
        {
            MemberIconStyle memberIconStyle = settings.IconStyle;
            rbnSmartIconPaint.Checked = memberIconStyle == MemberIconStyle.Smart;
            rbnPaintMemberIcon.Checked = memberIconStyle == MemberIconStyle.Member;
            rbnPaintVisibilityIcon.Checked = memberIconStyle == MemberIconStyle.Visibility;
            rbnPaintMemberIconForPublicMembers.Checked = memberIconStyle == MemberIconStyle.Classic;

            pnlMemberIconPreview.BackColor = DevExpress.CodeRush.Core.CodeRush.VSSettings.BackgroundColor;
            // Inverts the stored alpha for the slider: a stored 165 shows as 90.
            trkMemberIconOpacity.Value = 255 - settings.IconOpacity;
            chkEnabled.Checked = settings.Enabled;
            // Integer centring: the 51×47 panel gives (25 − 8, 23 − 8) = (17, 15).
            _PreviewRect = new Rectangle(pnlMemberIconPreview.Width / 2 - 8, pnlMemberIconPreview.Height / 2 - 8, 16, 16);
            // Applied directly because setting Checked to its current value raises no
            // CheckedChanged, which would leave the enabled state stale.
            EnableControls(chkEnabled.Checked);
        }

        private void FromControls(MemberIconSettings settings)
        {
            MemberIconStyle memberIconStyle;
            // Falls through to Visibility when none of the other three is checked, including the
            // case where no button is checked.
            if (rbnSmartIconPaint.Checked)
                memberIconStyle = MemberIconStyle.Smart;
            else if (rbnPaintMemberIcon.Checked)
                memberIconStyle = MemberIconStyle.Member;
            else if (rbnPaintMemberIconForPublicMembers.Checked)
                memberIconStyle = MemberIconStyle.Classic;
            else
                memberIconStyle = MemberIconStyle.Visibility;

            settings.Enabled = chkEnabled.Checked;
            settings.IconStyle = memberIconStyle;
            // Inverse of ToControls: slider 90 is stored as 165.
            settings.IconOpacity = 255 - trkMemberIconOpacity.Value;
        }

        private void OptPaintingIcons_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload();
        }

        private void OptPaintingIcons_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the controls change; nothing reaches storage until CommitChanges.
            MemberIconSettings settings = new MemberIconSettings();
            ToControls(settings);
        }

        private void OptPaintingIcons_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // FromControls overwrites all three fields, so the defaults from the constructor never
            // leak into what is saved.
            MemberIconSettings settings = new MemberIconSettings();
            FromControls(settings);
            settings.SaveTo(Storage);
        }

        private void DrawOverlayTransparentRect(Graphics graphics, Color color, int opacity, Rectangle rect)
        {
            using (Brush semiTransparentBrush = new SolidBrush(Color.FromArgb(opacity, color)))
            {
                // Insets the overlay one pixel at top and bottom and one on the right.
                Rectangle r = new Rectangle(rect.Left,
                    rect.Top + 1,
                    rect.Width - 1,
                    rect.Height - 2);
                // Antialiasing off so the overlay's edges are not blended with the surrounding
                // pixels.
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                graphics.FillRectangle(semiTransparentBrush, r);
            }
        }

        /// <summary>
        /// opacity is the raw slider value; the overlay alpha is 255 − opacity, so slider 90 covers
        /// the icon with background colour at alpha 165, and slider 255 leaves it uncovered.
        /// </summary>
        public void PaintImagePreview(Graphics graphics, int imageIndex, int opacity)
        {
            // Fills inside the panel's one-pixel border so the border is not painted over.
            using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
                graphics.FillRectangle(brush, 1, 1, pnlMemberIconPreview.Width - 2, pnlMemberIconPreview.Height - 2);
            // When disabled, the preview shows only the blank background.
            if (!chkEnabled.Checked)
                return;

            CodeRush.Resources.DrawSourceModelImage(graphics, _PreviewRect.X, _PreviewRect.Y, imageIndex);
            DrawOverlayTransparentRect(graphics, CodeRush.VSSettings.BackgroundColor, 255 - opacity, _PreviewRect);
        }

        private void trkMemberIconOpacity_Scroll(object sender, System.EventArgs e)
        {
            // Hooked to ValueChanged, so the preview follows every slider change, not only
            // scrolling.
            pnlMemberIconPreview.Refresh();
        }

        private void pnlMemberIconPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Passes the slider value directly, so the preview reflects the control before
            // anything is committed.
            PaintImagePreview(e.Graphics, 30, trkMemberIconOpacity.Value);
        }

        private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableControls(chkEnabled.Checked);
            // Repaints so the sample icon appears or disappears at once.
            pnlMemberIconPreview.Refresh();
        }

        private void OptMemberIcons_Load(object sender, EventArgs e)
        {

        }
    }
}
