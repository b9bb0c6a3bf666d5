/*
 * Options page for the border and fill colors of text fields, with a preview of an active and an
 * inactive sample field. Both swatches are bound to settings in the "Text Fields" group, and
 * changing either one repaints the preview panel. The panel's Paint handler passes the current
 * swatch colors to the static painter. GetPreview builds a separate panel that paints with that
 * same painter, using the group's "Fill Color" and "Border Color" settings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DX_TextFieldEngine {
	using DevExpress.CodeRush.Diagnostics;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.UserControls;

	public class OptTextFields : OptionsPage, IColorSamplePreviewProvider {
		/// <summary>
		/// These keys must match the swatches' BindingSetting values, because GetPreview looks up
		/// the colors in the group under these names.
		/// </summary>
		private const string STR_FillColor = "Fill Color";
		private const string STR_BorderColor = "Border Color";
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblFillColor;
		private System.Windows.Forms.Panel pnlPreview;
		private System.Windows.Forms.Label label1;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrActiveLine;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrActiveFill;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;

		public OptTextFields() {
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() { return @"Editor\Painting"; }
		public static string GetPageName() { return "Text Fields"; }

		/// <summary>
		/// Looks up options storage under the same category and page name that this page reports.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		#region Designer-generated code
		private void InitializeComponent() {
			this.lblFillColor = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.clrActiveLine = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.clrActiveFill = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.pnlPreview = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveLine.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveFill.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveFill)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblFillColor
			// 
			this.lblFillColor.AutoSize = true;
			this.lblFillColor.Location = new System.Drawing.Point(12, 48);
			this.lblFillColor.Name = "lblFillColor";
			this.lblFillColor.Size = new System.Drawing.Size(51, 13);
			this.lblFillColor.TabIndex = 4;
			this.lblFillColor.Text = "Fill Color:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Border Color:";
			// 
			// clrActiveLine
			// 
			this.clrActiveLine.BindingGroup = "Text Fields";
			this.clrActiveLine.BindingSetting = "Border Color";
			this.clrActiveLine.Color = System.Drawing.SystemColors.Control;
			this.clrActiveLine.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrActiveLine.DropDownOnMouseHover = false;
			this.clrActiveLine.InternalCloseOnLostFocus = true;
			this.clrActiveLine.InternalCloseOnOuterMouseClick = true;
			this.clrActiveLine.Location = new System.Drawing.Point(100, 18);
			this.clrActiveLine.Name = "clrActiveLine";
			this.clrActiveLine.Properties.PopupSizeable = false;
			this.clrActiveLine.Properties.ShowPopupCloseButton = false;
			this.clrActiveLine.ShowColorName = false;
			this.clrActiveLine.Size = new System.Drawing.Size(152, 20);
			this.clrActiveLine.TabIndex = 7;
			this.clrActiveLine.ToolTip = null;
			this.clrActiveLine.ColorChange += new System.EventHandler(this.ColorChange);
			// 
			// clrActiveFill
			// 
			this.clrActiveFill.BindingGroup = "Text Fields";
			this.clrActiveFill.BindingSetting = "Fill Color";
			this.clrActiveFill.Color = System.Drawing.SystemColors.Control;
			this.clrActiveFill.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrActiveFill.DropDownOnMouseHover = false;
			this.clrActiveFill.InternalCloseOnLostFocus = true;
			this.clrActiveFill.InternalCloseOnOuterMouseClick = true;
			this.clrActiveFill.Location = new System.Drawing.Point(100, 44);
			this.clrActiveFill.Name = "clrActiveFill";
			this.clrActiveFill.Properties.PopupSizeable = false;
			this.clrActiveFill.Properties.ShowPopupCloseButton = false;
			this.clrActiveFill.ShowColorName = false;
			this.clrActiveFill.Size = new System.Drawing.Size(152, 20);
			this.clrActiveFill.TabIndex = 5;
			this.clrActiveFill.ToolTip = null;
			this.clrActiveFill.ColorChange += new System.EventHandler(this.ColorChange);
			// 
			// pnlPreview
			// 
			this.pnlPreview.Location = new System.Drawing.Point(12, 116);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(376, 168);
			this.pnlPreview.TabIndex = 15;
			this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 94);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 14;
			this.label1.Text = "Preview:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Enabled = false;
			this.label3.Location = new System.Drawing.Point(100, 68);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(137, 13);
			this.label3.TabIndex = 16;
			this.label3.Text = "(displayed at 15% opacity)";
			// 
			// OptTextFields
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.clrActiveFill);
			this.Controls.Add(this.clrActiveLine);
			this.Controls.Add(this.lblFillColor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "OptTextFields";
			this.Size = new System.Drawing.Size(530, 428);
			((System.ComponentModel.ISupportInitialize)(this.clrActiveLine.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveFill.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrActiveFill)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// w and h are the right and bottom edges, not sizes: the measured text plus 8 pixels,
		/// which gives 4 pixels of padding on each side. For example, x=16 and a text width of 40.7
		/// give w=64 and a rectangle 48 wide. The method returns w so the caller can place the next
		/// field.
		/// </summary>
		private static int DrawPreviewTextField(Graphics g, int x, int y, string text, Color borderColor, Color fillColor, bool isFocused) {
			SizeF textSize = g.MeasureString(text, CodeRush.VSSettings.Font);
			int w = (int)textSize.Width + x + 8;
			int h = (int)textSize.Height + y + 8;

			Rectangle textRectangle = new Rectangle(x, y, w - x, h - y);
			if (isFocused)
				GdiTextHighlighter.PaintFocused(g, textRectangle, borderColor);
			else
				GdiTextHighlighter.PaintUnfocused(g, textRectangle, borderColor, fillColor);

			// Black is used when no editor settings are available.
			Color textColor = Color.Black;
			if (CodeRush.VSSettings != null)
				textColor = CodeRush.VSSettings.PlainText.ForegroundColor;

			using (Brush textBrush = new SolidBrush(textColor)) {
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				g.DrawString(text, CodeRush.VSSettings.Font, textBrush, x + 4, y + 4);
			}

			return w;
		}
		private static void PaintPreview(Panel previewPanel, PaintEventArgs e, Color fillColor, Color borderColor) {
			if (previewPanel == null || e == null)
				return;
			try {
				Rectangle previewRectangle = previewPanel.ClientRectangle;
				Graphics graph = e.Graphics;

				graph.SmoothingMode = SmoothingMode.None;
				using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
					graph.FillRectangle(brush, previewRectangle);
				using (Pen pen = new Pen(CodeRush.Color.Blend(CodeRush.VSSettings.BackgroundColor, CodeRush.VSSettings.PlainText.ForegroundColor))) {
					// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps
					// the right and bottom border lines inside the panel.
					previewRectangle.Width -= 1;
					previewRectangle.Height -= 1;
					graph.DrawRectangle(pen, previewRectangle);
				}

				int x = 16;
				int y = 16;
				// The focused field gets a transparent fill because PaintFocused takes only the
				// border color.
				int newX = DrawPreviewTextField(graph, x, y, "Active", borderColor, Color.Transparent, true);
				x = newX + 16;
				// An alpha of 37 out of 255 is about 15%, which matches the "(displayed at 15%
				// opacity)" label.
				DrawPreviewTextField(graph, x, y, "Inactive", borderColor, Color.FromArgb(37, fillColor), false);
			} catch(Exception ex) {
				// Errors are logged instead of thrown, so a painting failure does not escape the
				// Paint event.
				DevExpress.CodeRush.Diagnostics.Templates.Log.SendException(ex);
			}
		}
		private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			PaintPreview(pnlPreview, e, clrActiveFill.Color, clrActiveLine.Color);
		}
		private void ColorChange(object sender, EventArgs e) {
			// Invalidate only queues a repaint, and pnlPreview_Paint then reads the swatches'
			// current colors.
			pnlPreview.Invalidate();
		}
		#region IColorSamplePreviewProvider Members
		/// <summary>
		/// Returns null when the setting has no group or the group lacks either color. The handler
		/// captures the ColorSetting objects and reads their Color on every paint, so later color
		/// changes show up.
		/// </summary>
		public Control GetPreview(ColorSetting setting) {
			if (setting == null || setting.ParentGroup == null)
				return null;
			ColorSetting fillColor = setting.ParentGroup[STR_FillColor];
			ColorSetting borderColor = setting.ParentGroup[STR_BorderColor];
			if (fillColor == null || borderColor == null)
				return null;
			Panel newPanel = new Panel() { Name = "previewPanel", Size = new System.Drawing.Size(376, 168) };
			newPanel.Paint += (sender, e) => { PaintPreview(sender as Panel, e, fillColor.Color, borderColor.Color); };
			return newPanel;
		}
		#endregion
	}
}
