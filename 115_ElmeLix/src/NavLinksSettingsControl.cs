/*
 * Lets the user pick a line colour through a swatch and shows a live preview of an underlined
 * "Active" and "Inactive" link in a panel. Changing the swatch invalidates the panel, and its
 * Paint handler redraws the background and both links with the swatch's current colour. Inside the
 * designer the links use the panel font, black text and a plain GDI+ line; at run time they use
 * the editor font and text colour from CodeRush.VSSettings and a GdiGlowingUnderline.
 * GetPreviewControl builds a standalone panel that paints the same run-time preview for one fixed
 * colour.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ElmeLix
{
    public class NavLinksSettingsControl : UserControl
    {
        private Panel pnlPreview;
        private ColorSettingSwatch clrLineColor;
        private Label label2;
        private Label label1;
        private Container components;

        public NavLinksSettingsControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlPreview = new Panel();
            this.clrLineColor = new ColorSettingSwatch();
            this.label2 = new Label();
            this.label1 = new Label();
            ((ISupportInitialize)this.clrLineColor.Properties).BeginInit();
            ((ISupportInitialize)this.clrLineColor).BeginInit();
            this.SuspendLayout();
            this.pnlPreview.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            this.pnlPreview.Location = new Point(12, 82);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new Size(376, 168);
            this.pnlPreview.TabIndex = 25;
            this.pnlPreview.Paint += new PaintEventHandler(this.pnlPreview_Paint);
            this.clrLineColor.Color = Color.Lime;
            this.clrLineColor.Cursor = Cursors.Hand;
            this.clrLineColor.DropDownOnMouseHover = false;
            this.clrLineColor.EditValue = (object)"colorSwatch3";
            this.clrLineColor.InternalCloseOnLostFocus = true;
            this.clrLineColor.InternalCloseOnOuterMouseClick = true;
            this.clrLineColor.Location = new Point(87, 19);
            this.clrLineColor.Name = "clrLineColor";
            this.clrLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrLineColor.Properties.PopupSizeable = false;
            this.clrLineColor.Properties.ShowPopupCloseButton = false;
            this.clrLineColor.ShowColorName = false;
            this.clrLineColor.Size = new Size(152, 20);
            this.clrLineColor.TabIndex = 23;
            this.clrLineColor.ToolTip = (ToolTip)null;
            this.clrLineColor.ColorChange += new EventHandler(this.clrLineColor_ColorChange);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 22);
            this.label2.Name = "label2";
            this.label2.Size = new Size(34, 16);
            this.label2.TabIndex = 22;
            this.label2.Text = "Color:";
            this.label1.Location = new Point(12, 58);
            this.label1.Name = "label1";
            this.label1.TabIndex = 24;
            this.label1.Text = "Preview:";
            this.Controls.Add((Control)this.pnlPreview);
            this.Controls.Add((Control)this.clrLineColor);
            this.Controls.Add((Control)this.label2);
            this.Controls.Add((Control)this.label1);
            this.Name = "NavLinksSettingsControl";
            this.Size = new Size(400, 264);
            ((ISupportInitialize)this.clrLineColor.Properties).EndInit();
            ((ISupportInitialize)this.clrLineColor).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Draws the text in black at (x, y) and a straight underline 4 pixels below the measured
        /// text height, 3 pixels thick when focused and 1 otherwise. It returns the right edge, x
        /// plus the truncated text width, so the caller can place the next link after it: x = 20
        /// and a width of 45.6 return 65.
        /// </summary>
        private static int DrawNavLinkInDesigner(
          Graphics g,
          Font fnt,
          int x,
          int y,
          string text,
          Color color,
          bool isFocused)
        {
            Color black = Color.Black;
            SizeF sizeF = g.MeasureString(text, fnt);
            int num1 = x + (int)sizeF.Width;
            int num2 = y + (int)sizeF.Height + 4;
            using (Brush brush = (Brush)new SolidBrush(black))
            {
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                g.DrawString(text, fnt, brush, (float)x, (float)y);
            }
            Point point1 = new Point(x, num2);
            Point point2 = new Point(num1, num2);
            int num3 = isFocused ? 3 : 1;
            using (Pen pen = new Pen(color, (float)num3))
                g.DrawLine(pen, point1, point2);
            return num1;
        }

        /// <summary>
        /// Uses the same layout as the designer version, but the font and text colour come from
        /// CodeRush.VSSettings, so it needs those settings to exist. The rectangle spans the text
        /// plus the 4-pixel gap, and the focus flag picks the underline style.
        /// </summary>
        private static int DrawNavLink(
          Graphics g,
          int x,
          int y,
          string text,
          Color color,
          bool isFocused)
        {
            Font font = CodeRush.VSSettings.Font;
            Color foregroundColor = CodeRush.VSSettings.PlainText.ForegroundColor;
            SizeF sizeF = g.MeasureString(text, font);
            int num1 = x + (int)sizeF.Width;
            int num2 = y + (int)sizeF.Height + 4;
            using (Brush brush = (Brush)new SolidBrush(foregroundColor))
            {
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                g.DrawString(text, font, brush, (float)x, (float)y);
            }
            Rectangle rect = new Rectangle(x, y, num1 - x, num2 - y);
            if (isFocused)
                GdiGlowingUnderline.Paint(g, color, rect, true);
            else
                GdiGlowingUnderline.Paint(g, color, rect, false);
            return num1;
        }

        /// <summary>
        /// The border colour is a blend of background and foreground when CodeRush.Color exists,
        /// and light grey otherwise. Without VSSettings the background is white and the foreground
        /// black.
        /// </summary>
        private static void DrawBackground(Graphics g, Rectangle rect)
        {
            Color backgroundColor = Color.White;
            Color foregroundColor = Color.Black;
            Color color1 = Color.LightGray;
            if (CodeRush.VSSettings != null)
            {
                backgroundColor = CodeRush.VSSettings.BackgroundColor;
                foregroundColor = CodeRush.VSSettings.PlainText.ForegroundColor;
            }
            g.SmoothingMode = SmoothingMode.None;
            using (Brush brush = (Brush)new SolidBrush(backgroundColor))
                g.FillRectangle(brush, rect);
            Pen pen = CodeRush.Color != null
                ? new Pen(CodeRush.Color.Blend(backgroundColor, foregroundColor))
                : new Pen(color1);
            using (pen)
            {
                // DrawRectangle covers width + 1 by height + 1 pixels, so shrinking by one keeps
                // the right and bottom edges inside the panel.
                --rect.Width;
                --rect.Height;
                g.DrawRectangle(pen, rect);
            }
        }

        private static void PaintPreview(
          Panel pnlPreview,
          PaintEventArgs e,
          Color color,
          bool designMode)
        {
            // With no panel or no paint arguments, nothing is drawn.
            if (pnlPreview == null || e == null)
                return;
            Rectangle clientRectangle = pnlPreview.ClientRectangle;
            Graphics graphics = e.Graphics;
            NavLinksSettingsControl.DrawBackground(graphics, clientRectangle);
            // Both links sit 20 pixels from the top-left corner. The second starts 16 pixels past
            // the first's returned right edge, so if "Active" ends at 65, "Inactive" starts at 81.
            int x = 20;
            int y = 20;
            Font font = pnlPreview.Font;
            // The designer path draws without reading CodeRush.VSSettings.
            if (designMode)
            {
                int x1 = NavLinksSettingsControl.DrawNavLinkInDesigner(graphics, font, x, y, "Active", color, true);
                NavLinksSettingsControl.DrawNavLinkInDesigner(graphics, font, x1 + 16, y, "Inactive", color, false);
            }
            else
            {
                int x1 = NavLinksSettingsControl.DrawNavLink(graphics, x, y, "Active", color, true);
                NavLinksSettingsControl.DrawNavLink(graphics, x1 + 16, y, "Inactive", color, false);
            }
        }

        public static Panel GetPreviewControl(Color color)
        {
            Panel panel = new Panel();
            panel.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            panel.Name = "pnlPreview";
            panel.Size = new Size(376, 168);
            // The lambda captures the colour when the panel is built, so a different colour needs
            // a new panel. It always paints the run-time version, which reads CodeRush settings.
            panel.Paint += (PaintEventHandler)((sender, e) => PaintPreview(panel, e, color, false));
            return panel;
        }

        public void SetParentOptionsPage(OptionsPage page)
        {
            this.clrLineColor.OptionsPage = page;
        }

        /// <summary>
        /// Forwards to the swatch's BindingGroup; together with ColorSetting it selects what the
        /// swatch binds to.
        /// </summary>
        public string Group
        {
            get => this.clrLineColor.BindingGroup;
            set => this.clrLineColor.BindingGroup = value;
        }

        public string ColorSetting
        {
            get => this.clrLineColor.BindingSetting;
            set => this.clrLineColor.BindingSetting = value;
        }

        /// <summary>The line colour the swatch shows (the nav link and field pages read and set it).</summary>
        public Color Color
        {
            get => ((ColorSwatch)this.clrLineColor).Color;
            set => this.clrLineColor.Color = value;
        }

        private void pnlPreview_Paint(object sender, PaintEventArgs e)
        {
            NavLinksSettingsControl.PaintPreview(this.pnlPreview, e, ((ColorSwatch)this.clrLineColor).Color, this.DesignMode);
        }

        private void clrLineColor_ColorChange(object sender, EventArgs e)
        {
            // Invalidating forces a Paint, so the preview follows the newly chosen colour.
            this.pnlPreview.Invalidate();
        }
    }
}
