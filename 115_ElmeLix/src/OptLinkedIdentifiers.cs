/*
 * Options page under Editor\Painting that edits the linked-identifier border and fill colors and
 * the deferred-propagation switch, and draws a sample of both highlight states. The two color
 * swatches are bound by binding group and setting names, while the checkbox goes through
 * LinkedIdentifierOptions. PreparePage loads it from the page's storage, CommitChanges writes it
 * back, and RestoreDefaults shows a fresh default instance. A swatch change invalidates the
 * preview panel, whose Paint handler redraws both sample boxes from the swatches' current colors,
 * and GetPreview builds a second panel that is painted the same way.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace ElmeLix {
	public class OptLinkedIdentifiers : OptionsPage, IColorSamplePreviewProvider {
		private Label label2;
		private ColorSettingSwatch clrLineColor;
		private Label label1;
		private Panel pnlPreview;
		private Label label3;
		private ColorSettingSwatch clrFillColor;
		private Label label4;
		private CheckEdit chUseDeferredPropogation;
		private System.ComponentModel.Container components = null;
    public OptLinkedIdentifiers() {
      InitializeComponent();
    }

    protected override void Initialize() {
      base.Initialize();
    }

    public static string GetCategory() {
      return "Editor\\Painting";
    }

    public static string GetPageName() {
      return "Linked Identifiers";
    }

    /// <summary>
    /// This is static so that code can reach the storage keyed by this page's category and name
    /// without a page instance.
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

    // Do not modify the following code.  You will invalidate the designer support.

    private void InitializeComponent() {
      this.label2 = new System.Windows.Forms.Label();
      this.clrLineColor = new ColorSettingSwatch();
      this.label1 = new System.Windows.Forms.Label();
      this.pnlPreview = new System.Windows.Forms.Panel();
      this.clrFillColor = new ColorSettingSwatch();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.chUseDeferredPropogation = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrLineColor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrFillColor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chUseDeferredPropogation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Border Color:";
			// 
			// clrLineColor
			// 
			this.clrLineColor.BindingGroup = "Linked Identifiers";
			this.clrLineColor.BindingSetting = "Border Color";
			this.clrLineColor.Color = System.Drawing.SystemColors.Control;
			this.clrLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrLineColor.DropDownOnMouseHover = false;
			this.clrLineColor.EditValue = "colorSwatch3";
			this.clrLineColor.InternalCloseOnLostFocus = true;
			this.clrLineColor.InternalCloseOnOuterMouseClick = true;
			this.clrLineColor.Location = new System.Drawing.Point(100, 18);
			this.clrLineColor.Name = "clrLineColor";
			this.clrLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Plus)});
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
			this.label1.Size = new System.Drawing.Size(100, 23);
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
			this.clrFillColor.BindingGroup = "Linked Identifiers";
			this.clrFillColor.BindingSetting = "Fill Color";
			this.clrFillColor.Color = System.Drawing.SystemColors.Control;
			this.clrFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrFillColor.DropDownOnMouseHover = false;
			this.clrFillColor.EditValue = "";
			this.clrFillColor.InternalCloseOnLostFocus = true;
			this.clrFillColor.InternalCloseOnOuterMouseClick = true;
			this.clrFillColor.Location = new System.Drawing.Point(100, 44);
			this.clrFillColor.Name = "clrFillColor";
			this.clrFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Plus)});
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
			this.label3.Size = new System.Drawing.Size(51, 13);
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
			this.label4.Size = new System.Drawing.Size(137, 13);
			this.label4.TabIndex = 17;
			this.label4.Text = "(displayed at 15% opacity)";
			// 
			// chUseDeferredPropogation
			// 
			this.chUseDeferredPropogation.Location = new System.Drawing.Point(13, 301);
			this.chUseDeferredPropogation.Name = "chUseDeferredPropogation";
			this.chUseDeferredPropogation.Properties.Caption = "Use deferred text propagation if there are 20 or more linked identifiers";
			this.chUseDeferredPropogation.Size = new System.Drawing.Size(499, 18);
			this.chUseDeferredPropogation.TabIndex = 18;
			// 
			// OptLinkedIdentifiers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chUseDeferredPropogation);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.clrFillColor);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.clrLineColor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "OptLinkedIdentifiers";
			this.Size = new System.Drawing.Size(530, 428);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptLinkedIdentifiers_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptLinkedIdentifiers_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptLinkedIdentifiers_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrLineColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrLineColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chUseDeferredPropogation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

    }

    /// <summary>
    /// The designer container is released only on an explicit dispose, and then OptionsPage
    /// releases its own resources.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null){
        components.Dispose();
      }
      base.Dispose(disposing);
    }
		#region DrawPreviewLinkedIdentifier(System.Drawing.Graphics g,Int32 x,Int32 y,System.String text,System.Drawing.Color borderColor,System.Drawing.Color fillColor,Boolean isFocused)
		/// <summary>
		/// Draws one sample box sized to the text in the editor font plus 4 pixels of padding on
		/// each side. It returns the box's right edge so the caller can place the next box, for
		/// example x = 16 with text 40 wide spans 16 to 64 and returns 64.
		/// </summary>
		private static int DrawPreviewLinkedIdentifier(Graphics g,Int32 x,Int32 y,System.String text,System.Drawing.Color borderColor,System.Drawing.Color fillColor,Boolean isFocused) {
			SizeF size = g.MeasureString(text,CodeRush.VSSettings.Font);
			Int32 maxX = (Int32)size.Width + x + 8;
			Int32 maxY = (Int32)size.Height + y + 8;
			
			Rectangle rectangle = new Rectangle(x,y,maxX-x,maxY-y);

			// PaintFocused takes no fill color, so fillColor only affects unfocused boxes.
			if(isFocused) {
				GdiTextHighlighter.PaintFocused(g, rectangle, borderColor);
			}
			else {
				GdiTextHighlighter.PaintUnfocused(g, rectangle, borderColor, fillColor);
			}

			// The text color follows the editor's plain-text foreground and falls back to black.
			Color color = Color.Black;
			if (CodeRush.VSSettings != null) {
				color = CodeRush.VSSettings.PlainText.ForegroundColor;
			}
			using (Brush brush = new SolidBrush(color)) {
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				// The offset of 4 centers the text inside the 8 pixels of padding added to the box
				// size.
				g.DrawString(text,CodeRush.VSSettings.Font,brush,x+4,y+4);
			}
			return maxX;
		}
		#endregion
		#region PaintPreview(System.Windows.Forms.Panel pnlPreview,System.Windows.Forms.PaintEventArgs e,System.Drawing.Color fillColor,System.Drawing.Color lineColor)
		private static void PaintPreview(System.Windows.Forms.Panel pnlPreview,System.Windows.Forms.PaintEventArgs e,System.Drawing.Color fillColor,System.Drawing.Color lineColor) {
			if (pnlPreview == null || e == null) {
				return;
			}
			Rectangle packageRectangle = pnlPreview.ClientRectangle;
			Graphics g = e.Graphics;

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

			using (Brush background = new SolidBrush(CodeRush.VSSettings.BackgroundColor)) {
				g.FillRectangle(background,packageRectangle);
			}
			using (Pen borderPen = new Pen(CodeRush.Color.Blend(CodeRush.VSSettings.BackgroundColor,CodeRush.VSSettings.PlainText.ForegroundColor))) {
				// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
				// right and bottom border lines inside the panel.
				packageRectangle.Width -= 1;
				packageRectangle.Height -= 1;
				g.DrawRectangle(borderPen,packageRectangle);
			}

			Int32 y = 16;
			Int32 x = 16;
			
			// The active sample is focused with a transparent fill. The inactive one starts 16
			// pixels past its right edge.
			Int32 maxX = DrawPreviewLinkedIdentifier(g, x,y,"Active",lineColor,Color.Transparent,true);
			// An alpha of 37 out of 255 is about 15 percent, which matches the opacity note under
			// the fill swatch.
			DrawPreviewLinkedIdentifier(g, maxX+16,y,"Inactive",lineColor,Color.FromArgb(37,fillColor),false);
		}
		#endregion
		#region pnlPreview_Paint(object sender,System.Windows.Forms.PaintEventArgs e)
		private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			PaintPreview(pnlPreview,e,this.clrFillColor.Color,this.clrLineColor.Color);	
		}
		#endregion
		#region ColorChange(object sender,System.EventArgs e)
		private void ColorChange(object sender,System.EventArgs e) {
			// Invalidate queues a repaint, so the preview shows the new swatch color on its next
			// Paint.
			pnlPreview.Invalidate();
		}
		#endregion
		#region GetPreview(ColorSetting setting)
		/// <summary>
		/// The paint handler reads the swatches at paint time, so this standalone panel follows the
		/// page's current colors instead of keeping a snapshot.
		/// </summary>
		public System.Windows.Forms.Control GetPreview(ColorSetting setting) {
			Panel pnlPreview = new Panel();
			pnlPreview.Name = "pnlPreview";
			pnlPreview.Size = new System.Drawing.Size(376, 168);
			pnlPreview.Paint += delegate(object sender, PaintEventArgs e) {
				PaintPreview(pnlPreview, e, this.clrFillColor.Color, this.clrLineColor.Color);
			};
			return pnlPreview;
		}
		#endregion
    /// <summary>
    /// Only the checkbox is set here, and loading or restoring does not touch the color swatches.
    /// </summary>
    private void ToControls(LinkedIdentifierOptions options) {
			chUseDeferredPropogation.Checked = options.UseDeferredPropogation;
    }

    /// <summary>
    /// The result starts as a new instance, so any option not taken from a control keeps its
    /// default.
    /// </summary>
    private LinkedIdentifierOptions FromControls() {
      LinkedIdentifierOptions result = new LinkedIdentifierOptions();
			result.UseDeferredPropogation = this.chUseDeferredPropogation.Checked;
      return result;
    }

    private void OptLinkedIdentifiers_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
      // Load returns defaults when the event carries no storage.
      LinkedIdentifierOptions options = LinkedIdentifierOptions.Load(ea.Storage);
      ToControls(options);
    }

    private void OptLinkedIdentifiers_CommitChanges(object sender, DevExpress.CodeRush.Core.CommitChangesEventArgs ea) {
      LinkedIdentifierOptions options = FromControls();
      // SaveTo ignores a null storage, so in that case nothing is written.
      options.SaveTo(ea.Storage);
    }

    private void OptLinkedIdentifiers_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
      LinkedIdentifierOptions options = new LinkedIdentifierOptions();
      // The constructor has already applied the defaults, so showing this instance sets the
      // checkbox back to checked.
      ToControls(options);
    }
  }
}
