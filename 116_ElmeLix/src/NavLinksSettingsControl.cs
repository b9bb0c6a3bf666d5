/*
 * A user control for picking one line color, with a live preview of two underlined sample labels,
 * "Active" and "Inactive", drawn side by side in a panel. Picking a color in the swatch
 * invalidates the panel, and its paint handler redraws the background and both samples. At design
 * time the samples use the panel font, black text and a plain line. At run time they use the
 * editor font, the editor colors and GdiGlowingUnderline. The Color property reads and writes the
 * swatch directly, and hosting options pages use it to load and save the chosen color.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing.Drawing2D;

namespace ElmeLix
{
	public class NavLinksSettingsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel pnlPreview;
		private DevExpress.CodeRush.UserControls.ColorSwatch clrLineColor;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public NavLinksSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.pnlPreview = new System.Windows.Forms.Panel();
         this.clrLineColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
         this.label2 = new System.Windows.Forms.Label();
         this.label1 = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).BeginInit();
         this.SuspendLayout();
			// 
			// pnlPreview
			// 
         this.pnlPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
         this.pnlPreview.Location = new System.Drawing.Point(12, 82);
         this.pnlPreview.Name = "pnlPreview";
         this.pnlPreview.Size = new System.Drawing.Size(376, 168);
         this.pnlPreview.TabIndex = 25;
         this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
			// 
			// clrLineColor
			// 
         this.clrLineColor.Color = System.Drawing.Color.Lime;
         this.clrLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
         this.clrLineColor.DropDownOnMouseHover = false;
         this.clrLineColor.EditValue = "colorSwatch3";
         this.clrLineColor.InternalCloseOnLostFocus = true;
         this.clrLineColor.InternalCloseOnOuterMouseClick = true;
         this.clrLineColor.Location = new System.Drawing.Point(87, 19);
         this.clrLineColor.Name = "clrLineColor";
         this.clrLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
         this.clrLineColor.Properties.PopupSizeable = false;
         this.clrLineColor.Properties.ShowPopupCloseButton = false;
         this.clrLineColor.ShowColorName = false;
         this.clrLineColor.Size = new System.Drawing.Size(152, 20);
         this.clrLineColor.TabIndex = 23;
         this.clrLineColor.ToolTip = null;
         this.clrLineColor.ColorChange += new System.EventHandler(this.clrLineColor_ColorChange);
			// 
			// label2
			// 
         this.label2.AutoSize = true;
         this.label2.Location = new System.Drawing.Point(12, 22);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(34, 16);
         this.label2.TabIndex = 22;
         this.label2.Text = "Color:";
			// 
			// label1
			// 
         this.label1.Location = new System.Drawing.Point(12, 58);
         this.label1.Name = "label1";
         this.label1.TabIndex = 24;
         this.label1.Text = "Preview:";
			// 
			// NavLinksSettingsControl
			// 
         this.Controls.Add(this.pnlPreview);
         this.Controls.Add(this.clrLineColor);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.label1);
         this.Name = "NavLinksSettingsControl";
         this.Size = new System.Drawing.Size(400, 264);
         ((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).EndInit();
         this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Design-time counterpart of DrawNavLink that reads no CodeRush settings: it draws black
		/// text in the given font and a solid line that is 3 px thick when focused and 1 px
		/// otherwise. It returns x plus the truncated measured width, and the caller uses that
		/// value to place the next sample.
		/// </summary>
		private int DrawNavLinkInDesigner(Graphics g, Font fnt, int x, int y, string text, Color color, bool isFocused)
		{
			Color fg = Color.Black;

			SizeF s = g.MeasureString(text, fnt);
			int endX = x + (int)s.Width;
			// The line sits 4 px below the measured text box, so y 20 with a measured height of
			// 15.6 puts it at 20 + 15 + 4 = 39.
			int endY = y + (int)s.Height + 4;

			using (Brush br = new SolidBrush(fg))
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				g.DrawString(text, fnt, br, x, y);
			}

			// Draw the link.
			Point start = new Point(x, endY);
			Point stop = new Point(endX, endY);

			int thickness = (isFocused) ? 3 : 1;
			using (Pen p = new Pen(color, thickness))
			{
				g.DrawLine(p, start, stop);
			}

			return endX;
		}

		/// <summary>
		/// Draws the text in the editor font and plain-text color, then a GdiGlowingUnderline across
		/// the text box extended 4 px down. Returns x plus the measured width, truncated.
		/// </summary>
		private int DrawNavLink(Graphics g, int x, int y, string text, Color color, bool isFocused)
		{
			Font fnt = CodeRush.VSSettings.Font;
			Color fg = CodeRush.VSSettings.PlainText.ForegroundColor;

			SizeF s = g.MeasureString(text, fnt);
			int endX = x + (int)s.Width;
			int endY = y + (int)s.Height + 4;

			using (Brush br = new SolidBrush(fg))
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				g.DrawString(text, fnt, br, x, y);
			}

			// Draw the link.
			Rectangle rect = new Rectangle(x, y, endX - x, endY - y);
			GdiGlowingUnderline.Paint(g, color, rect, isFocused);

			return endX;
		}

		/// <summary>
		/// Fills rect with the editor background, or white when VSSettings is null. The outline is
		/// a blend of the background and text colors, or light gray when CodeRush.Color is null.
		/// </summary>
		private void DrawBackground(Graphics g, Rectangle rect)
		{
			Color bgd = Color.White;
			Color fg = Color.Black;
			Color border = Color.LightGray;
			if (CodeRush.VSSettings != null)
			{
				bgd = CodeRush.VSSettings.BackgroundColor;
				fg = CodeRush.VSSettings.PlainText.ForegroundColor;
			}

			g.SmoothingMode = SmoothingMode.None;

			using (Brush br = new SolidBrush(bgd))
			{
				g.FillRectangle(br, rect);
			}

			using (Pen p = new Pen(border))
			{
				if (CodeRush.Color != null)
					p.Color = CodeRush.Color.Blend(bgd, fg);
				// Shrinking by one pixel keeps DrawRectangle's right and bottom edges inside the
				// area. Rectangle is a struct, so the caller's rectangle is not changed.
				rect.Width -= 1;
				rect.Height -= 1;
				g.DrawRectangle(p, rect);
			}
		}
		private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rect = pnlPreview.ClientRectangle;
			Graphics g = e.Graphics;
			DrawBackground(g, rect);

			int x = 20;
			int y = 20;


			Panel panel = sender as Panel;
			// Only the designer path uses this font: the sender's font when it is a Panel,
			// otherwise the control's own font.
			Font font = this.Font;
			if (panel != null)
				font = panel.Font;

			// The designer path avoids DrawNavLink because DrawNavLink reads CodeRush.VSSettings
			// with no null check. In both paths "Inactive" starts 16 px after the end of "Active".
			if (DesignMode)
			{
				int endX = DrawNavLinkInDesigner(g, font, x, y, "Active", clrLineColor.Color, true);
				DrawNavLinkInDesigner(g, font, endX + 16, y, "Inactive", clrLineColor.Color, false);
			}
			else
			{
				int endX = DrawNavLink(g, x, y, "Active", clrLineColor.Color, true);
				DrawNavLink(g, endX + 16, y, "Inactive", clrLineColor.Color, false);
			}
		}

		private void clrLineColor_ColorChange(object sender, System.EventArgs e)
		{
			pnlPreview.Invalidate();
		}

		public Color Color
		{
			get { return clrLineColor.Color; }
			set { clrLineColor.Color = value; }
		}
	}
}
