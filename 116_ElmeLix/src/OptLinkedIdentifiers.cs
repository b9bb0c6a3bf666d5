/*
 * An options page under "Editor\Painting" for choosing the border and fill colors of linked
 * identifiers. PreparePage loads a LinkedIdentifierSettings from the page storage into the two
 * swatches, and CommitChanges stores the swatch colors back. RestoreDefaults only resets the
 * swatches, so nothing is saved until a commit. A change to either swatch invalidates the preview.
 * The preview then paints "Active" as focused with the border color and a transparent fill, and
 * "Inactive" as unfocused with the fill color at alpha 37.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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

namespace ElmeLix
{
	public class OptLinkedIdentifiers : OptionsPage
	{
		private System.Windows.Forms.Label label2;
		private ColorSwatch clrLineColor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pnlPreview;
		private System.Windows.Forms.Label label3;
		private ColorSwatch clrFillColor;
		private System.Windows.Forms.Label label4;
		private System.ComponentModel.Container components = null;

		public OptLinkedIdentifiers()
		{
			// 
			// Required designer support
			// 
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}
		/// <summary>
		/// Category and page name together identify both this page and its storage, so changing
		/// either one reads and writes a different storage.
		/// </summary>
		public static string GetCategory()
		{
			return "Editor\\Painting";
		}
		public static string GetPageName()
		{
			return "Linked Identifiers";
		}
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
		private void InitializeComponent()
		{
         this.label2 = new System.Windows.Forms.Label();
         this.clrLineColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
         this.label1 = new System.Windows.Forms.Label();
         this.pnlPreview = new System.Windows.Forms.Panel();
         this.clrFillColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
         this.label3 = new System.Windows.Forms.Label();
         this.label4 = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         this.SuspendLayout();
			// 
			// label2
			// 
         this.label2.AutoSize = true;
         this.label2.Location = new System.Drawing.Point(12, 21);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(71, 16);
         this.label2.TabIndex = 4;
         this.label2.Text = "Border Color:";
			// 
			// clrLineColor
			// 
         this.clrLineColor.Color = System.Drawing.SystemColors.Control;
         this.clrLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
         this.clrLineColor.DropDownOnMouseHover = false;
         this.clrLineColor.EditValue = "colorSwatch3";
         this.clrLineColor.InternalCloseOnLostFocus = true;
         this.clrLineColor.InternalCloseOnOuterMouseClick = true;
         this.clrLineColor.Location = new System.Drawing.Point(100, 18);
         this.clrLineColor.Name = "clrLineColor";
         this.clrLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
         this.clrLineColor.Properties.PopupSizeable = false;
         this.clrLineColor.Properties.ShowPopupCloseButton = false;
         this.clrLineColor.ShowColorName = false;
         this.clrLineColor.Size = new System.Drawing.Size(152, 20);
         this.clrLineColor.TabIndex = 5;
         this.clrLineColor.ToolTip = null;
         this.clrLineColor.ColorChange += new System.EventHandler(this.ColorChange);
			// 
			// label1
			// 
         this.label1.Location = new System.Drawing.Point(12, 94);
         this.label1.Name = "label1";
         this.label1.TabIndex = 6;
         this.label1.Text = "Preview:";
			// 
			// pnlPreview
			// 
         this.pnlPreview.Location = new System.Drawing.Point(12, 116);
         this.pnlPreview.Name = "pnlPreview";
         this.pnlPreview.Size = new System.Drawing.Size(376, 168);
         this.pnlPreview.TabIndex = 7;
         this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
			// 
			// clrFillColor
			// 
         this.clrFillColor.Color = System.Drawing.SystemColors.Control;
         this.clrFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
         this.clrFillColor.DropDownOnMouseHover = false;
         this.clrFillColor.EditValue = "";
         this.clrFillColor.InternalCloseOnLostFocus = true;
         this.clrFillColor.InternalCloseOnOuterMouseClick = true;
         this.clrFillColor.Location = new System.Drawing.Point(100, 44);
         this.clrFillColor.Name = "clrFillColor";
         this.clrFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
         this.clrFillColor.Properties.PopupSizeable = false;
         this.clrFillColor.Properties.ShowPopupCloseButton = false;
         this.clrFillColor.ShowColorName = false;
         this.clrFillColor.Size = new System.Drawing.Size(152, 20);
         this.clrFillColor.TabIndex = 9;
         this.clrFillColor.ToolTip = null;
         this.clrFillColor.ColorChange += new System.EventHandler(this.ColorChange);
			// 
			// label3
			// 
         this.label3.AutoSize = true;
         this.label3.Location = new System.Drawing.Point(12, 48);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(52, 16);
         this.label3.TabIndex = 8;
         this.label3.Text = "Fill Color:";
			// 
			// label4
			// 
         this.label4.AutoSize = true;
         this.label4.Enabled = false;
         this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
         this.label4.Location = new System.Drawing.Point(100, 68);
         this.label4.Name = "label4";
         this.label4.Size = new System.Drawing.Size(137, 16);
         this.label4.TabIndex = 17;
         this.label4.Text = "(displayed at 15% opacity)";
			// 
			// OptLinkedIdentifiers
			// 
         this.Controls.Add(this.label4);
         this.Controls.Add(this.clrFillColor);
         this.Controls.Add(this.label3);
         this.Controls.Add(this.pnlPreview);
         this.Controls.Add(this.clrLineColor);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.label1);
         this.Name = "OptLinkedIdentifiers";
         this.Size = new System.Drawing.Size(530, 428);
         this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptLinkedIdentifiers_RestoreDefaults);
         this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptLinkedIdentifiers_PreparePage);
         this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptLinkedIdentifiers_CommitChanges);
         ((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
         this.ResumeLayout(false);
		}
		
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// The box is the measured text plus 8 px in each direction, and the text is drawn 4 px in,
		/// so the padding is even on all sides. For example, "Active" measuring 40x15 at (16,16)
		/// gives the rectangle (16,16,48,23) and a return value of 64. The focused painter gets
		/// only the border color, and only the unfocused painter receives fillColor.
		/// </summary>
		private int DrawPreviewLinkedIdentifier(Graphics g, int x, int y, string text, Color borderColor, Color fillColor, bool isFocused)
		{
			SizeF s = g.MeasureString(text, CodeRush.VSSettings.Font);
			int paddingX = 8;
			int paddingY = 8;
			int endX = (int) s.Width + x + paddingX;
			int endY = (int) s.Height + y + paddingY;
			Rectangle rect = new Rectangle(x, y, endX - x, endY - y);
			if (isFocused)
				GdiTextHighlighter.PaintFocused(g, rect, borderColor);
			else
				GdiTextHighlighter.PaintUnfocused(g, rect, borderColor, fillColor);

			Color fg = Color.Black;
			if (CodeRush.VSSettings != null)
			{
				fg = CodeRush.VSSettings.PlainText.ForegroundColor;
			}
			using (Brush br = new SolidBrush(fg))
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				g.DrawString(text, CodeRush.VSSettings.Font, br, x + 4, y + 4);
			}
			return endX;
		}
		/// <summary>
		/// Builds a new settings object from both swatches and stores it into the storage passed
		/// with the event.
		/// </summary>
		private void OptLinkedIdentifiers_CommitChanges(object sender, OptionsPageStorageEventArgs e)
		{
			LinkedIdentifierSettings settings = new LinkedIdentifierSettings();
			settings.BorderColor = clrLineColor.Color;
			settings.BackColor = clrFillColor.Color;
			settings.Store(e.Storage);
		}
		private void OptLinkedIdentifiers_PreparePage(object sender, OptionsPageStorageEventArgs e)
		{
			LinkedIdentifierSettings settings = new LinkedIdentifierSettings();
			settings.Load(e.Storage);
			clrLineColor.Color = settings.BorderColor;
			clrFillColor.Color = settings.BackColor;
		}
		private void OptLinkedIdentifiers_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Only the swatches change here; the defaults reach storage only when the page
			// commits.
			clrLineColor.Color = LinkedIdentifierSettings.DEFAULT_BorderColor;
			clrFillColor.Color = LinkedIdentifierSettings.DEFAULT_BackColor;
		}
		private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rect = pnlPreview.ClientRectangle;
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.None;

			using (Brush br = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
			{
				g.FillRectangle(br, rect);
			}

			using (Pen p = new Pen(CodeRush.Color.Blend(CodeRush.VSSettings.BackgroundColor, CodeRush.VSSettings.PlainText.ForegroundColor)))
			{
				rect.Width -= 1;
				rect.Height -= 1;
				g.DrawRectangle(p, rect);
			}

			int x = 16;
			int y = 16;

			int endX = DrawPreviewLinkedIdentifier(g, x, y, 
				"Active", clrLineColor.Color, Color.Transparent, true);
			// Alpha 37 out of 255 is about 14.5%, which matches the "(displayed at 15% opacity)"
			// note under the fill swatch.
			DrawPreviewLinkedIdentifier(g, endX + 16, y,
				"Inactive", clrLineColor.Color, Color.FromArgb(37, clrFillColor.Color), false);
		}
		/// <summary>
		/// Both swatches share this handler, so a change to either one triggers a repaint of the
		/// preview.
		/// </summary>
		private void ColorChange(object sender, System.EventArgs e)
		{
			pnlPreview.Invalidate();
		}
	}
}
