/*
 * Builds the Quick Nav options page. It loads each setting from CodeRush options storage into its
 * controls, writes them back on commit and resets them to fixed defaults. A panel draws a live
 * preview of how the highlight color, fill, outline and selection bar settings look around a block
 * of code. OnPreparePage runs on PreparePage and on HandleOptionsChanged, and it has to run before
 * the panel paints, because it creates the brush, pen and outline path that the Paint handler
 * uses. Control change handlers only invalidate the panel, so each repaint reads the current state
 * of the controls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using Label = System.Windows.Forms.Label;

namespace CR_QuickNav {
  [UserLevel(UserLevel.Advanced)]
  public class OptQuickNav : OptionsPage {
    /// <summary>
    /// Fallback highlight color, used both when storage has no HighlightColor value and by
    /// RestoreDefaults.
    /// </summary>
    public static Color DefaultHighlightColor = Color.FromArgb(78, 118, 238);
    System.ComponentModel.Container components = null;
    Brush _PreviewFillBrush;
    Pen _PreviewBorderPen;
    /// <summary>
    /// Panel-relative corners of the previewed code range, set in OnPreparePage: the range starts
    /// at _UpperLeft on its first line and ends at _BottomRight on its last line.
    /// </summary>
    Point _UpperLeft;
    Point _BottomRight;
    /// <summary>
    /// Y of the top of the last line and of the bottom of the first line, derived from the corners
    /// and _LineHeight (120 - 16 = 104 and 32 + 16 = 48).
    /// </summary>
    int _TopOfBottomLine;
    int _BottomOfTopLine;
    int _LineHeight;
    /// <summary>
    /// Pixel lengths of the first and last lines of text, used as the lengths of the horizontal
    /// selection bars.
    /// </summary>
    int _TopTextLength;
    int _BottomTextLength;
    private System.Windows.Forms.Label label1;
    private DevExpress.CodeRush.UserControls.ColorSwatch colorHighlight;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFillRange;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkOutlineRange;
    private Label label2;
    private Panel pnlPreview;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDrawSelectionBars;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnThickLines;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnThinLines;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkPreviewTarget;
    private Label label3;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnMoveWindow;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnNotMoveWindow;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnNotHodeCode;
    private Panel pnlPreviewPosition;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowTypeName;
    /// <summary>
    /// Outline of the previewed range, owned by this page: BuildFillPath replaces it and Dispose
    /// releases it.
    /// </summary>
    GraphicsPath _FillPath;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDropMarker;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowRecentItems;

    public OptQuickNav() : base() {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    protected override void Initialize() {
      base.Initialize();
    }

    #region Static Members

    public static string GetCategory() {
      return "Editor\\Navigation";
    }

    public static string GetPageName() {
      return "Quick Nav";
    }

    /// <summary>
    /// Storage keyed by GetCategory and GetPageName.
    /// </summary>
    public static DecoupledStorage Storage {
      get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
    }

    #endregion
    public override string Category { get { return GetCategory(); } }
    public override string PageName { get { return GetPageName(); } }
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.colorHighlight = new DevExpress.CodeRush.UserControls.ColorSwatch();
      this.label1 = new System.Windows.Forms.Label();
      this.chkFillRange = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkOutlineRange = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label2 = new System.Windows.Forms.Label();
      this.pnlPreview = new System.Windows.Forms.Panel();
      this.chkDrawSelectionBars = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnThickLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnThinLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkPreviewTarget = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.pnlPreviewPosition = new System.Windows.Forms.Panel();
      this.rbnNotHodeCode = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnNotMoveWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnMoveWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label3 = new System.Windows.Forms.Label();
      this.chkShowTypeName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkDropMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkShowRecentItems = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkFillRange.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkOutlineRange.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDrawSelectionBars.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnThickLines.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnThinLines.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPreviewTarget.Properties)).BeginInit();
      this.pnlPreviewPosition.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.rbnNotHodeCode.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnNotMoveWindow.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnMoveWindow.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowTypeName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDropMarker.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowRecentItems.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // colorHighlight
      // 
      this.colorHighlight.Color = System.Drawing.Color.Green;
      this.colorHighlight.Cursor = System.Windows.Forms.Cursors.Hand;
      this.colorHighlight.DropDownOnMouseHover = false;
      this.colorHighlight.EditValue = "colorSwatch1";
      this.colorHighlight.InternalCloseOnLostFocus = true;
      this.colorHighlight.InternalCloseOnOuterMouseClick = true;
      this.colorHighlight.Location = new System.Drawing.Point(103, 36);
      this.colorHighlight.Name = "colorHighlight";
      this.colorHighlight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.colorHighlight.Properties.PopupSizeable = false;
      this.colorHighlight.Properties.ShowPopupCloseButton = false;
      this.colorHighlight.ShowColorName = false;
      this.colorHighlight.Size = new System.Drawing.Size(152, 20);
      this.colorHighlight.TabIndex = 2;
      this.colorHighlight.ToolTip = null;
      this.colorHighlight.ColorChange += new System.EventHandler(this.UpdatePreview);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(7, 39);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(78, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = "&Highlight color:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // chkFillRange
      // 
      this.chkFillRange.EditValue = true;
      this.chkFillRange.Location = new System.Drawing.Point(6, 153);
      this.chkFillRange.Name = "chkFillRange";
      this.chkFillRange.Properties.Caption = "&Layer previewed code with a semi-transparent fill.";
      this.chkFillRange.Size = new System.Drawing.Size(415, 18);
      this.chkFillRange.TabIndex = 8;
      this.chkFillRange.CheckedChanged += new System.EventHandler(this.chkFillRange_CheckedChanged);
      // 
      // chkOutlineRange
      // 
      this.chkOutlineRange.EditValue = true;
      this.chkOutlineRange.Location = new System.Drawing.Point(6, 131);
      this.chkOutlineRange.Name = "chkOutlineRange";
      this.chkOutlineRange.Properties.Caption = "&Outline preview";
      this.chkOutlineRange.Size = new System.Drawing.Size(191, 18);
      this.chkOutlineRange.TabIndex = 6;
      this.chkOutlineRange.CheckedChanged += new System.EventHandler(this.UpdatePreview);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 177);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(49, 13);
      this.label2.TabIndex = 8;
      this.label2.Text = "Preview:";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // pnlPreview
      // 
      this.pnlPreview.Location = new System.Drawing.Point(6, 197);
      this.pnlPreview.Name = "pnlPreview";
      this.pnlPreview.Size = new System.Drawing.Size(373, 145);
      this.pnlPreview.TabIndex = 9;
      this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
      // 
      // chkDrawSelectionBars
      // 
      this.chkDrawSelectionBars.EditValue = true;
      this.chkDrawSelectionBars.Location = new System.Drawing.Point(6, 64);
      this.chkDrawSelectionBars.Name = "chkDrawSelectionBars";
      this.chkDrawSelectionBars.Properties.Caption = "&Draw selection bars:";
      this.chkDrawSelectionBars.Size = new System.Drawing.Size(188, 18);
      this.chkDrawSelectionBars.TabIndex = 3;
      this.chkDrawSelectionBars.CheckedChanged += new System.EventHandler(this.chkDrawSelectionBars_CheckedChanged);
      // 
      // rbnThickLines
      // 
      this.rbnThickLines.EditValue = true;
      this.rbnThickLines.Location = new System.Drawing.Point(27, 106);
      this.rbnThickLines.Name = "rbnThickLines";
      this.rbnThickLines.Properties.Caption = "Use thick lines";
      this.rbnThickLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnThickLines.Properties.RadioGroupIndex = 0;
      this.rbnThickLines.Size = new System.Drawing.Size(189, 18);
      this.rbnThickLines.TabIndex = 5;
      this.rbnThickLines.CheckedChanged += new System.EventHandler(this.UpdatePreview);
      // 
      // rbnThinLines
      // 
      this.rbnThinLines.Location = new System.Drawing.Point(27, 85);
      this.rbnThinLines.Name = "rbnThinLines";
      this.rbnThinLines.Properties.Caption = "Use thin lines";
      this.rbnThinLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnThinLines.Properties.RadioGroupIndex = 0;
      this.rbnThinLines.Size = new System.Drawing.Size(195, 18);
      this.rbnThinLines.TabIndex = 4;
      this.rbnThinLines.TabStop = false;
      this.rbnThinLines.CheckedChanged += new System.EventHandler(this.UpdatePreview);
      // 
      // chkPreviewTarget
      // 
      this.chkPreviewTarget.Location = new System.Drawing.Point(6, 8);
      this.chkPreviewTarget.Name = "chkPreviewTarget";
      this.chkPreviewTarget.Properties.Caption = "&Preview target locations when Control key is held down.";
      this.chkPreviewTarget.Size = new System.Drawing.Size(445, 18);
      this.chkPreviewTarget.TabIndex = 1;
      // 
      // pnlPreviewPosition
      // 
      this.pnlPreviewPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlPreviewPosition.Controls.Add(this.rbnNotHodeCode);
      this.pnlPreviewPosition.Controls.Add(this.rbnNotMoveWindow);
      this.pnlPreviewPosition.Controls.Add(this.rbnMoveWindow);
      this.pnlPreviewPosition.Controls.Add(this.label3);
      this.pnlPreviewPosition.Location = new System.Drawing.Point(5, 398);
      this.pnlPreviewPosition.Name = "pnlPreviewPosition";
      this.pnlPreviewPosition.Size = new System.Drawing.Size(513, 86);
      this.pnlPreviewPosition.TabIndex = 9;
      // 
      // rbnNotHodeCode
      // 
      this.rbnNotHodeCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.rbnNotHodeCode.EditValue = true;
      this.rbnNotHodeCode.Location = new System.Drawing.Point(16, 37);
      this.rbnNotHodeCode.Name = "rbnNotHodeCode";
      this.rbnNotHodeCode.Properties.Caption = "Only move the Quick Nav window when it hides the code preview.";
      this.rbnNotHodeCode.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnNotHodeCode.Properties.RadioGroupIndex = 1;
      this.rbnNotHodeCode.Size = new System.Drawing.Size(489, 18);
      this.rbnNotHodeCode.TabIndex = 12;
      // 
      // rbnNotMoveWindow
      // 
      this.rbnNotMoveWindow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.rbnNotMoveWindow.Location = new System.Drawing.Point(16, 58);
      this.rbnNotMoveWindow.Name = "rbnNotMoveWindow";
      this.rbnNotMoveWindow.Properties.Caption = "Do not move the Quick Nav window during code previews.";
      this.rbnNotMoveWindow.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnNotMoveWindow.Properties.RadioGroupIndex = 1;
      this.rbnNotMoveWindow.Size = new System.Drawing.Size(486, 18);
      this.rbnNotMoveWindow.TabIndex = 13;
      this.rbnNotMoveWindow.TabStop = false;
      // 
      // rbnMoveWindow
      // 
      this.rbnMoveWindow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.rbnMoveWindow.Location = new System.Drawing.Point(16, 16);
      this.rbnMoveWindow.Name = "rbnMoveWindow";
      this.rbnMoveWindow.Properties.Caption = "Move the Quick Nav window near code previews.";
      this.rbnMoveWindow.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
      this.rbnMoveWindow.Properties.RadioGroupIndex = 1;
      this.rbnMoveWindow.Size = new System.Drawing.Size(487, 18);
      this.rbnMoveWindow.TabIndex = 11;
      this.rbnMoveWindow.TabStop = false;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(0, -2);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(58, 13);
      this.label3.TabIndex = 0;
      this.label3.Text = "Positioning";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // chkShowTypeName
      // 
      this.chkShowTypeName.EditValue = true;
      this.chkShowTypeName.Location = new System.Drawing.Point(200, 131);
      this.chkShowTypeName.Name = "chkShowTypeName";
      this.chkShowTypeName.Properties.Caption = "&Draw info for elements ";
      this.chkShowTypeName.Size = new System.Drawing.Size(318, 18);
      this.chkShowTypeName.TabIndex = 7;
      // 
      // chkDropMarker
      // 
      this.chkDropMarker.EditValue = true;
      this.chkDropMarker.Location = new System.Drawing.Point(6, 352);
      this.chkDropMarker.Name = "chkDropMarker";
      this.chkDropMarker.Properties.Caption = "&Drop markers when jumping to new locations (for quick return with Escape)";
      this.chkDropMarker.Size = new System.Drawing.Size(504, 18);
      this.chkDropMarker.TabIndex = 10;
      // 
      // chkShowRecentItems
      // 
      this.chkShowRecentItems.Location = new System.Drawing.Point(6, 373);
      this.chkShowRecentItems.Name = "chkShowRecentItems";
      this.chkShowRecentItems.Properties.Caption = "&Show recently used elements";
      this.chkShowRecentItems.Size = new System.Drawing.Size(504, 18);
      this.chkShowRecentItems.TabIndex = 11;
      // 
      // OptQuickNav
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.chkShowRecentItems);
      this.Controls.Add(this.chkDropMarker);
      this.Controls.Add(this.chkShowTypeName);
      this.Controls.Add(this.pnlPreviewPosition);
      this.Controls.Add(this.chkPreviewTarget);
      this.Controls.Add(this.rbnThinLines);
      this.Controls.Add(this.rbnThickLines);
      this.Controls.Add(this.chkDrawSelectionBars);
      this.Controls.Add(this.pnlPreview);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.chkOutlineRange);
      this.Controls.Add(this.chkFillRange);
      this.Controls.Add(this.colorHighlight);
      this.Controls.Add(this.label1);
      this.Name = "OptQuickNav";
      this.Size = new System.Drawing.Size(520, 480);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptQuickNav_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptQuickNav_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptQuickNav_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkFillRange.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkOutlineRange.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDrawSelectionBars.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnThickLines.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnThinLines.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPreviewTarget.Properties)).EndInit();
      this.pnlPreviewPosition.ResumeLayout(false);
      this.pnlPreviewPosition.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.rbnNotHodeCode.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnNotMoveWindow.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnMoveWindow.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowTypeName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDropMarker.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowRecentItems.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      // Releases the GDI objects that OnPreparePage and BuildFillPath create.
      if (disposing) {
        if (_PreviewFillBrush != null) _PreviewFillBrush.Dispose();
        if (_PreviewBorderPen != null) _PreviewBorderPen.Dispose();
        if (_FillPath != null) _FillPath.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Runs again on every options change, so the earlier brush and pen are disposed before new
    /// ones replace them.
    /// </summary>
    void OnPreparePage() {
      _LineHeight = 16;
      if (_PreviewFillBrush != null) _PreviewFillBrush.Dispose();
      if (_PreviewBorderPen != null) _PreviewBorderPen.Dispose();
      // The preview background uses the editor background color, so the semi-transparent highlight
      // is blended over what the editor would show.
      _PreviewFillBrush = new SolidBrush(CodeRush.VSSettings.BackgroundColor);
      _PreviewBorderPen = new Pen(SystemColors.WindowFrame);
      // These points area all relative to the panel
      _UpperLeft = new Point(32, 32);
      _BottomRight = new Point(150,120);

      // The fixed geometry gives a first line from y 32 to 48 and a last line from y 104 to 120.
      _TopOfBottomLine = _BottomRight.Y - _LineHeight;
      _BottomOfTopLine = _UpperLeft.Y + _LineHeight;
      _BottomTextLength = 118;
      _TopTextLength = 64;
      // Must follow the geometry assignments above, because BuildFillPath reads them.
      BuildFillPath();

      // Each read falls back to the same value that RestoreDefaults assigns.
      using (DecoupledStorage DS = CodeRush.Options.GetStorage("Editor\\Navigation", "QuickNav")) {
        colorHighlight.Color = DS.ReadColor("Options", "HighlightColor", DefaultHighlightColor);
        chkPreviewTarget.Checked = DS.ReadBoolean("Options", "PreviewTarget", true);
        chkFillRange.Checked = DS.ReadBoolean("Options", "FillRange", true);
        chkOutlineRange.Checked = DS.ReadBoolean("Options", "OutlineRange", true);
        chkDrawSelectionBars.Checked = DS.ReadBoolean("Options", "DrawSelectionBars", true);
        chkShowTypeName.Checked = DS.ReadBoolean("Options", "ShowTypeNames", false);
        chkDropMarker.Checked = DS.ReadBoolean("Options", "DropMarker", true);
        chkShowRecentItems.Checked = DS.ReadBoolean("Options", "ShowRecentItems", false);
        rbnThickLines.Checked = DS.ReadBoolean("Options", "ThickSelectionBars", true);
        // The stored integer is cast to the enum, and a value matching no case leaves the
        // positioning radios unchanged.
        PreviewPosition previewPosition = (PreviewPosition)DS.ReadInt32("Options", "PreviewPosition", (int)PreviewPosition.NotHideCode);
        switch (previewPosition)
        {
          case PreviewPosition.Move:
            rbnMoveWindow.Checked = true;
            break;
          case PreviewPosition.NotHideCode:
            rbnNotHodeCode.Checked = true;
            break;
          case PreviewPosition.NotMove:
            rbnNotMoveWindow.Checked = true;
            break;
        }
      }
      // Only the thick-lines flag is stored, so the thin-lines radio is set to its complement.
      rbnThinLines.Checked = !rbnThickLines.Checked;
      // Syncs the enabled state of the line style radios with the loaded selection bar setting.
      SelectionBarOptionChanged();
    }
    
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
      OnPreparePage();
    }

    private void OptQuickNav_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      OnPreparePage();
    }
    
    private void OptQuickNav_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
      // Writes the same section and keys that OnPreparePage reads.
      using (DecoupledStorage DS = CodeRush.Options.GetStorage("Editor\\Navigation", "QuickNav"))
      {
        DS.WriteColor("Options", "HighlightColor", colorHighlight.Color);
        DS.WriteBoolean("Options", "PreviewTarget", chkPreviewTarget.Checked);
        DS.WriteBoolean("Options", "FillRange", chkFillRange.Checked);
        DS.WriteBoolean("Options", "OutlineRange", chkOutlineRange.Checked);
        DS.WriteBoolean("Options", "DrawSelectionBars", chkDrawSelectionBars.Checked);
        DS.WriteBoolean("Options", "ShowTypeNames", chkShowTypeName.Checked);
        DS.WriteBoolean("Options", "DropMarker", chkDropMarker.Checked);
        DS.WriteBoolean("Options", "ThickSelectionBars", rbnThickLines.Checked);
        DS.WriteBoolean("Options", "ShowRecentItems", chkShowRecentItems.Checked);

        // Only the first checked positioning radio is written, and if none is checked,
        // PreviewPosition is not written at all.
        if (rbnMoveWindow.Checked)
          DS.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.Move);
        else if (rbnNotHodeCode.Checked)
          DS.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.NotHideCode);
        else if (rbnNotMoveWindow.Checked)
          DS.WriteInt32("Options", "PreviewPosition", (int)PreviewPosition.NotMove);
      }
    }

    private void OptQuickNav_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      colorHighlight.Color = DefaultHighlightColor;
      chkPreviewTarget.Checked = true;
      chkFillRange.Checked = true;
      chkOutlineRange.Checked = true;
      chkDrawSelectionBars.Checked = true;
      chkShowTypeName.Checked = false;
      chkDropMarker.Checked = true;
      chkShowRecentItems.Checked = false;
      rbnThickLines.Checked = true;
      rbnThinLines.Checked = false;
      rbnNotHodeCode.Checked = true;
      // Re-enables the line style radios, since the selection bar box is set to true, then
      // repaints with the defaults.
      SelectionBarOptionChanged();
      pnlPreview.Invalidate();
    }

    /// <summary>
    /// Traces the previewed range as a closed polygon that runs from the start column on the first
    /// line to near the panel's right edge, down to the last line, back to the end column, and then
    /// left to x 4. With the 373-pixel panel the points are (32,32), (368,32), (368,104),
    /// (150,104), (150,120), (4,120), (4,48), (32,48).
    /// </summary>
    void BuildFillPath()
    {
      int PanelWidth = pnlPreview.Width;
      Point[] points = new Point[] { new Point(_UpperLeft.X, _UpperLeft.Y),
                                         new Point(PanelWidth-5, _UpperLeft.Y),
                                         new Point(PanelWidth-5, _TopOfBottomLine),
                                         new Point(_BottomRight.X, _TopOfBottomLine),
                                         new Point(_BottomRight.X, _BottomRight.Y),
                                         new Point(4, _BottomRight.Y),
                                         new Point(4, _BottomOfTopLine),
                                         new Point(_UpperLeft.X, _BottomOfTopLine)
                                       };
      // The first point starts the figure, the middle points are line segments and the last one
      // also closes the subpath back to the start.
      byte[] pointTypes = new byte[points.Length];
      for (int i = 0; i < points.Length; i++) {
        if (i == 0) {
          pointTypes[i] = (byte)PathPointType.Start;
        } else if (i == points.Length - 1) {
          pointTypes[i] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);
        } else {
          pointTypes[i] = (byte)PathPointType.Line;
        }
      }
      // Frees the previous path before replacing it.
      if (_FillPath != null) _FillPath.Dispose();
      _FillPath = new GraphicsPath(points, pointTypes);
    }

    private void pnlPreview_Paint(object sender, PaintEventArgs e) {
      Graphics DC = e.Graphics;
      Rectangle PanelRect = pnlPreview.ClientRectangle;
      DC.SmoothingMode = SmoothingMode.None;
      DC.FillRectangle(_PreviewFillBrush, PanelRect);
      // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the border
      // inside the client area.
      PanelRect.Width -=1;
      PanelRect.Height -= 1;
      DC.DrawRectangle(_PreviewBorderPen, PanelRect);
      Color Highlight = colorHighlight.Color;
      int Alpha = 255;

      if (chkFillRange.Checked)
      {
        // The fill alpha is 255 * 0.15 = 38.25, truncated to 38.
        int FillColorA = (int)(Alpha * 0.15F);
        using (Brush FillBrush = new SolidBrush(Color.FromArgb(FillColorA, Highlight)))
          e.Graphics.FillPath(FillBrush, _FillPath);
      }

      if (chkOutlineRange.Checked)
      {
        // The outline alpha is 255 * 0.30 = 76.5, truncated to 76.
        int OutlineColorA = (int)(Alpha * 0.30F);
        if (OutlineColorA < 1) OutlineColorA = 1;
        using (Pen BorderPen = new Pen(Color.FromArgb(OutlineColorA, Highlight), 1.0F))
          DC.DrawPath(BorderPen, _FillPath);
      }

      if (chkDrawSelectionBars.Checked)
      {
        int borderWidth = 1;
        // Thick bars use a 2-pixel pen and thin bars use a 1-pixel pen.
        if (rbnThickLines.Checked) borderWidth = 2;

        // Shifts the top-left bars one pixel inward for the 2-pixel pen, and leaves them in place
        // for the 1-pixel pen.
        int indent = borderWidth - 1;
        Pen borderPen = new Pen(Color.FromArgb(Alpha, Highlight), borderWidth);

        // The top bar runs along the top of the first line for 64 pixels (x 32 to 96 at y 32), and
        // the next line drops down the start column to y 48.
        DC.DrawLine(borderPen, _UpperLeft.X + indent, _UpperLeft.Y + indent, _UpperLeft.X + indent + _TopTextLength, _UpperLeft.Y + indent);
        DC.DrawLine(borderPen, _UpperLeft.X + indent, _UpperLeft.Y + indent, _UpperLeft.X + indent, _BottomOfTopLine);
        // The bottom bar runs along the bottom of the last line from x 150 - 118 = 32 to x 150 at
        // y 120, and the next line rises along the end column to y 104.
        DC.DrawLine(borderPen, _BottomRight.X - _BottomTextLength, _BottomRight.Y, _BottomRight.X, _BottomRight.Y);
        DC.DrawLine(borderPen, _BottomRight.X, _BottomRight.Y, _BottomRight.X, _TopOfBottomLine);
        borderPen.Dispose();
      }
    }

    /// <summary>
    /// Shared repaint handler for the color swatch, the outline box and both line style radios.
    /// </summary>
    private void UpdatePreview(object sender, EventArgs e) {
      pnlPreview.Invalidate();
    }

    /// <summary>
    /// Line thickness only matters when selection bars are drawn, so both radios are disabled when
    /// the box is cleared.
    /// </summary>
    private void SelectionBarOptionChanged() {
      rbnThickLines.Enabled = chkDrawSelectionBars.Checked;
      rbnThinLines.Enabled = chkDrawSelectionBars.Checked;
    }

    private void chkDrawSelectionBars_CheckedChanged(object sender, EventArgs e) {
      SelectionBarOptionChanged();
      pnlPreview.Invalidate();
    }

    private void chkFillRange_CheckedChanged(object sender, EventArgs e) {
      pnlPreview.Invalidate();
    }
  }
}
