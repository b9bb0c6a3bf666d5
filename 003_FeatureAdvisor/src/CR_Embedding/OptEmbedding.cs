/*
 * Options page for viewing and editing the list of embeddings kept for each language. The menu
 * builder on the left picks an embedding, and the detail panel shows its name, caption, style,
 * text placement and flags. Selecting an item copies the embedding's values into the controls
 * inside a BeginUpdate/EndUpdate block. Every change handler returns early while IsUpdating is
 * true, so that copying never writes values back. Outside such a block, each handler writes its
 * one changed value straight into the selected embedding. The list in _Collection is loaded from
 * Embeddings on prepare and on options change, and written to Storage on commit and before a
 * language switch.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.BubbleHints;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CR_Embedding;

namespace CR_Embedding {
  public class OptEmbedding : OptionsPage {
    #region Controls
    CtlMenuBuilder bldMenu;
    BubbleHintController BubbleHints;
    IContainer components;
    Splitter Splitter;
    CtlEmbeddingEditor edtEmbedding;
    CheckEdit chkIndentSelection;
    ComboBoxEdit cbxCursorPosition;
    LabelControl lblCursorPosition;
    ComboBoxEdit cbxSelectionAdjustment;
    LabelControl lblSelectionAdjustment;
    TextEdit txtCaption;
    LabelControl lblCaption;
    TextEdit txtName;
    LabelControl lblName;
    #endregion
    #region Fields
    /// <summary>
    /// Embedding list for the current language, shared with the menu builder. It is replaced by
    /// Reload, LanguageChange and RestoreDefaults, and saved to storage from here.
    /// </summary>
    EmbeddingCollection _Collection;
    LabelControl lblPlaceLeftText;
    LabelControl lblPlaceRightText;
    SpinEdit spnLeftColumn;
    SpinEdit spnRightColumn;
    RadioGroup rgpPlaceLeftText;
    RadioGroup rgpPlaceRightText;
    CheckEdit chkModifyEmptyLines;

    #endregion

    /// <summary>
    /// Adds the page to the given container before the controls are built.
    /// </summary>
    public OptEmbedding(IContainer aContainer) {
      aContainer.Add(this);
      InitializeComponent();
    }
    public OptEmbedding() {
      InitializeComponent();
    }

    /// <summary>
    /// Fills the two hidden combo boxes with enum member names in GetNames order. The handlers cast
    /// SelectedIndex to PostEmbeddingSelectionAdjustment and PostEmbeddingCaretPosition, so an item
    /// maps to a stored value only by its position in the list.
    /// </summary>
    protected override void Initialize() {
      base.Initialize();
      string[] lSelectionAdjustments = System.Enum.GetNames(typeof(AdjustSelection));
      string[] lCursorPositions = System.Enum.GetNames(typeof(EmbeddingCaretPosition));

      cbxSelectionAdjustment.Properties.Items.AddRange(lSelectionAdjustments);
      cbxCursorPosition.Properties.Items.AddRange(lCursorPositions);
    }


    public static string GetCategory() {
      return "Editor\\Selections";
    }
    public static string GetPageName() {
      return "Embedding";
    }
    /// <summary>
    /// Each read opens a new storage object for this page's category and name. Callers wrap it in
    /// using and set LanguageID before saving, so the data goes under the right language.
    /// </summary>
    public static DecoupledStorage Storage {
      get {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    public override string Category {
      get { return GetCategory(); }
    }
    public override string PageName {
      get { return GetPageName(); }
    }

    /// <summary>
    /// Creates and positions the controls and wires each control's handler and the page events.
    /// Initial values set here: the TopBottom picture checked, column spinners limited to 1 through
    /// 4096, and each placement radio item carrying its column code as its value.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo1 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo2 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo3 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo4 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo5 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo6 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo7 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo8 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo9 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo10 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo11 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo12 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo13 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo14 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo15 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptEmbedding));
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo16 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo17 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo18 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo19 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo20 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo21 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo22 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo23 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo24 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo25 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo26 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo bubbleHintInfo27 = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintInfo();
      bldMenu = new CtlMenuBuilder();
      this.BubbleHints = new DevExpress.CodeRush.Core.BubbleHints.BubbleHintController(this.components);
      this.Splitter = new System.Windows.Forms.Splitter();
      this.pnlDetail = new System.Windows.Forms.Panel();
      this.rnbLeftRightWithStartEnd = new CR_Embedding.EmbeddingPicture();
      this.lblStyle = new System.Windows.Forms.Label();
      this.rbnStartEnd = new CR_Embedding.EmbeddingPicture();
      this.rbnLeftRight = new CR_Embedding.EmbeddingPicture();
      this.rbnTopBottom = new CR_Embedding.EmbeddingPicture();
      this.rbnAllSides = new CR_Embedding.EmbeddingPicture();
      this.edtEmbedding = new CR_Embedding.CtlEmbeddingEditor();
      this.chkModifyEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.spnLeftColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
      this.rgpPlaceLeftText = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
      this.lblPlaceLeftText = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.spnRightColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
      this.cbxSelectionAdjustment = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
      this.cbxCursorPosition = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
      this.chkIndentSelection = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.lblCursorPosition = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.lblSelectionAdjustment = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.txtCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.lblCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.txtName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.lblName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.rgpPlaceRightText = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
      this.lblPlaceRightText = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.BubbleHints)).BeginInit();
      this.pnlDetail.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edtEmbedding)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkModifyEmptyLines.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spnLeftColumn.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgpPlaceLeftText.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spnRightColumn.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbxSelectionAdjustment.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbxCursorPosition.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIndentSelection.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgpPlaceRightText.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // bldMenu
      // 
      bubbleHintInfo1.Caption = "Embedding Menu Builder";
      bubbleHintInfo1.Text = "Serves two purposes:\r\n\r\n1. Offers the ability to select embeddings and edit them." +
          "\r\n2. Changing the order of items and adding separators adjusts the Embeddings c" +
          "ontext menu.";
      this.BubbleHints.SetBubbleHint(this.bldMenu, bubbleHintInfo1);
      this.bldMenu.Dock = System.Windows.Forms.DockStyle.Left;
      this.bldMenu.Location = new System.Drawing.Point(0, 0);
      this.bldMenu.Name = "bldMenu";
      this.bldMenu.SelectedIndex = -1;
      this.bldMenu.Size = new System.Drawing.Size(140, 480);
      this.bldMenu.TabIndex = 0;
      this.bldMenu.SelectedItemChanged += new CR_Embedding.EmbeddingChangedHandler(this.bldMenu_SelectedItemChanged);
      // 
      // Splitter
      // 
      this.BubbleHints.SetBubbleHint(this.Splitter, bubbleHintInfo2);
      this.Splitter.Location = new System.Drawing.Point(140, 0);
      this.Splitter.Name = "Splitter";
      this.Splitter.Size = new System.Drawing.Size(3, 480);
      this.Splitter.TabIndex = 2;
      this.Splitter.TabStop = false;
      // 
      // pnlDetail
      // 
      this.BubbleHints.SetBubbleHint(this.pnlDetail, bubbleHintInfo3);
      this.pnlDetail.Controls.Add(this.rnbLeftRightWithStartEnd);
      this.pnlDetail.Controls.Add(this.lblStyle);
      this.pnlDetail.Controls.Add(this.rbnStartEnd);
      this.pnlDetail.Controls.Add(this.rbnLeftRight);
      this.pnlDetail.Controls.Add(this.rbnTopBottom);
      this.pnlDetail.Controls.Add(this.rbnAllSides);
      this.pnlDetail.Controls.Add(this.edtEmbedding);
      this.pnlDetail.Controls.Add(this.chkModifyEmptyLines);
      this.pnlDetail.Controls.Add(this.spnLeftColumn);
      this.pnlDetail.Controls.Add(this.rgpPlaceLeftText);
      this.pnlDetail.Controls.Add(this.lblPlaceLeftText);
      this.pnlDetail.Controls.Add(this.spnRightColumn);
      this.pnlDetail.Controls.Add(this.cbxSelectionAdjustment);
      this.pnlDetail.Controls.Add(this.cbxCursorPosition);
      this.pnlDetail.Controls.Add(this.chkIndentSelection);
      this.pnlDetail.Controls.Add(this.lblCursorPosition);
      this.pnlDetail.Controls.Add(this.lblSelectionAdjustment);
      this.pnlDetail.Controls.Add(this.txtCaption);
      this.pnlDetail.Controls.Add(this.lblCaption);
      this.pnlDetail.Controls.Add(this.txtName);
      this.pnlDetail.Controls.Add(this.lblName);
      this.pnlDetail.Controls.Add(this.rgpPlaceRightText);
      this.pnlDetail.Controls.Add(this.lblPlaceRightText);
      this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlDetail.Location = new System.Drawing.Point(143, 0);
      this.pnlDetail.Name = "pnlDetail";
      this.pnlDetail.Size = new System.Drawing.Size(405, 480);
      this.pnlDetail.TabIndex = 1;
      // 
      // rnbLeftRightWithStartEnd
      // 
      this.BubbleHints.SetBubbleHint(this.rnbLeftRightWithStartEnd, bubbleHintInfo4);
      this.rnbLeftRightWithStartEnd.ButtonState = CR_Embedding.ButtonState.NotSelected;
      this.rnbLeftRightWithStartEnd.Checked = false;
      this.rnbLeftRightWithStartEnd.Index = 4;
      this.rnbLeftRightWithStartEnd.Location = new System.Drawing.Point(200, 68);
      this.rnbLeftRightWithStartEnd.Name = "rnbLeftRightWithStartEnd";
      this.rnbLeftRightWithStartEnd.Size = new System.Drawing.Size(31, 20);
      this.rnbLeftRightWithStartEnd.TabIndex = 8;
      this.toolTip1.SetToolTip(this.rnbLeftRightWithStartEnd, "Unique text inserted at the start and end of the selection, with repeating text a" +
              "dded to the left and right of each line in the middle of the selection.");
      this.rnbLeftRightWithStartEnd.Click += new System.EventHandler(this.rnbLeftRightWithStartEnd_Click);
      // 
      // lblStyle
      // 
      this.lblStyle.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblStyle, bubbleHintInfo5);
      this.lblStyle.Location = new System.Drawing.Point(2, 72);
      this.lblStyle.Name = "lblStyle";
      this.lblStyle.Size = new System.Drawing.Size(35, 13);
      this.lblStyle.TabIndex = 4;
      this.lblStyle.Text = "Style:";
      // 
      // rbnStartEnd
      // 
      this.BubbleHints.SetBubbleHint(this.rbnStartEnd, bubbleHintInfo6);
      this.rbnStartEnd.ButtonState = CR_Embedding.ButtonState.NotSelected;
      this.rbnStartEnd.Checked = false;
      this.rbnStartEnd.Index = 3;
      this.rbnStartEnd.Location = new System.Drawing.Point(244, 68);
      this.rbnStartEnd.Name = "rbnStartEnd";
      this.rbnStartEnd.Size = new System.Drawing.Size(31, 20);
      this.rbnStartEnd.TabIndex = 9;
      this.toolTip1.SetToolTip(this.rbnStartEnd, "Text inserted in front of and immediately after selection");
      this.rbnStartEnd.Click += new System.EventHandler(this.rbnStartEnd_Click);
      // 
      // rbnLeftRight
      // 
      this.BubbleHints.SetBubbleHint(this.rbnLeftRight, bubbleHintInfo7);
      this.rbnLeftRight.ButtonState = CR_Embedding.ButtonState.NotSelected;
      this.rbnLeftRight.Checked = false;
      this.rbnLeftRight.Index = 2;
      this.rbnLeftRight.Location = new System.Drawing.Point(156, 68);
      this.rbnLeftRight.Name = "rbnLeftRight";
      this.rbnLeftRight.Size = new System.Drawing.Size(31, 20);
      this.rbnLeftRight.TabIndex = 7;
      this.toolTip1.SetToolTip(this.rbnLeftRight, "Left/right (each line of selection gains a prefix and a suffix)");
      this.rbnLeftRight.Click += new System.EventHandler(this.rbnLeftRight_Click);
      // 
      // rbnTopBottom
      // 
      this.BubbleHints.SetBubbleHint(this.rbnTopBottom, bubbleHintInfo8);
      this.rbnTopBottom.ButtonState = CR_Embedding.ButtonState.Selected;
      this.rbnTopBottom.Checked = true;
      this.rbnTopBottom.Index = 1;
      this.rbnTopBottom.Location = new System.Drawing.Point(112, 68);
      this.rbnTopBottom.Name = "rbnTopBottom";
      this.rbnTopBottom.Size = new System.Drawing.Size(31, 20);
      this.rbnTopBottom.TabIndex = 6;
      this.toolTip1.SetToolTip(this.rbnTopBottom, "Top/bottom (lines inserted above and below selection)");
      this.rbnTopBottom.Click += new System.EventHandler(this.OptEmbedding_Click);
      // 
      // rbnAllSides
      // 
      this.BubbleHints.SetBubbleHint(this.rbnAllSides, bubbleHintInfo9);
      this.rbnAllSides.ButtonState = CR_Embedding.ButtonState.NotSelected;
      this.rbnAllSides.Checked = false;
      this.rbnAllSides.Index = 0;
      this.rbnAllSides.Location = new System.Drawing.Point(68, 68);
      this.rbnAllSides.Name = "rbnAllSides";
      this.rbnAllSides.Size = new System.Drawing.Size(31, 20);
      this.rbnAllSides.TabIndex = 5;
      this.toolTip1.SetToolTip(this.rbnAllSides, "Surround selection");
      this.rbnAllSides.Click += new System.EventHandler(this.rbnAllSides_Click);
      // 
      // edtEmbedding
      // 
      this.edtEmbedding.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.BubbleHints.SetBubbleHint(this.edtEmbedding, bubbleHintInfo10);
      this.edtEmbedding.Location = new System.Drawing.Point(0, 244);
      this.edtEmbedding.Name = "edtEmbedding";
      this.edtEmbedding.Size = new System.Drawing.Size(405, 236);
      this.edtEmbedding.Style = DevExpress.CodeRush.Core.EmbeddingStyle.TopBottom;
      this.edtEmbedding.TabIndex = 1;
      // 
      // chkModifyEmptyLines
      // 
      bubbleHintInfo11.Text = "If checked, the selection will be indented by one tab space.";
      this.BubbleHints.SetBubbleHint(this.chkModifyEmptyLines, bubbleHintInfo11);
      this.chkModifyEmptyLines.Location = new System.Drawing.Point(200, 220);
      this.chkModifyEmptyLines.Name = "chkModifyEmptyLines";
      this.chkModifyEmptyLines.Properties.Caption = "Modify empty lines";
      this.chkModifyEmptyLines.Size = new System.Drawing.Size(192, 18);
      this.chkModifyEmptyLines.TabIndex = 17;
      this.chkModifyEmptyLines.CheckedChanged += new System.EventHandler(this.chkModifyEmptyLines_CheckedChanged);
      // 
      // spnLeftColumn
      // 
      this.BubbleHints.SetBubbleHint(this.spnLeftColumn, bubbleHintInfo12);
      this.spnLeftColumn.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spnLeftColumn.Location = new System.Drawing.Point(138, 190);
      this.spnLeftColumn.Name = "spnLeftColumn";
      this.spnLeftColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
      this.spnLeftColumn.Properties.Mask.EditMask = "n0";
      this.spnLeftColumn.Properties.MaxValue = new decimal(new int[] {
            4096,
            0,
            0,
            0});
      this.spnLeftColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spnLeftColumn.Size = new System.Drawing.Size(56, 20);
      this.spnLeftColumn.TabIndex = 12;
      this.spnLeftColumn.EditValueChanged += new System.EventHandler(this.spnLeftColumn_EditValueChanged);
      // 
      // rgpPlaceLeftText
      // 
      this.BubbleHints.SetBubbleHint(this.rgpPlaceLeftText, bubbleHintInfo13);
      this.rgpPlaceLeftText.Location = new System.Drawing.Point(8, 120);
      this.rgpPlaceLeftText.Name = "rgpPlaceLeftText";
      this.rgpPlaceLeftText.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.rgpPlaceLeftText.Properties.Appearance.Options.UseBackColor = true;
      this.rgpPlaceLeftText.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(1, "Start of line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(999999, "Start of code (skip whitespace)"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-2, "Align with first line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-3, "Specified column")});
      this.rgpPlaceLeftText.Size = new System.Drawing.Size(192, 96);
      this.rgpPlaceLeftText.TabIndex = 11;
      this.rgpPlaceLeftText.SelectedIndexChanged += new System.EventHandler(this.rgpPlaceLeftText_SelectedIndexChanged);
      // 
      // lblPlaceLeftText
      // 
      this.lblPlaceLeftText.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblPlaceLeftText, bubbleHintInfo14);
      this.lblPlaceLeftText.Location = new System.Drawing.Point(7, 105);
      this.lblPlaceLeftText.Name = "lblPlaceLeftText";
      this.lblPlaceLeftText.Size = new System.Drawing.Size(83, 13);
      this.lblPlaceLeftText.TabIndex = 10;
      this.lblPlaceLeftText.Text = "Place Left Text:";
      // 
      // spnRightColumn
      // 
      this.BubbleHints.SetBubbleHint(this.spnRightColumn, bubbleHintInfo15);
      this.spnRightColumn.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spnRightColumn.Location = new System.Drawing.Point(340, 190);
      this.spnRightColumn.Name = "spnRightColumn";
      this.spnRightColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
      this.spnRightColumn.Properties.Mask.EditMask = "n0";
      this.spnRightColumn.Properties.MaxValue = new decimal(new int[] {
            4096,
            0,
            0,
            0});
      this.spnRightColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spnRightColumn.Size = new System.Drawing.Size(52, 20);
      this.spnRightColumn.TabIndex = 15;
      this.spnRightColumn.EditValueChanged += new System.EventHandler(this.spnRightColumn_EditValueChanged);
      // 
      // cbxSelectionAdjustment
      // 
      bubbleHintInfo16.Text = resources.GetString("bubbleHintInfo16.Text");
      this.BubbleHints.SetBubbleHint(this.cbxSelectionAdjustment, bubbleHintInfo16);
      this.cbxSelectionAdjustment.EditValue = "";
      this.cbxSelectionAdjustment.Location = new System.Drawing.Point(132, 240);
      this.cbxSelectionAdjustment.Name = "cbxSelectionAdjustment";
      this.cbxSelectionAdjustment.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
      this.cbxSelectionAdjustment.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbxSelectionAdjustment.Size = new System.Drawing.Size(64, 22);
      this.cbxSelectionAdjustment.TabIndex = 21;
      this.cbxSelectionAdjustment.Visible = false;
      this.cbxSelectionAdjustment.SelectedIndexChanged += new System.EventHandler(this.cbxSelectionAdjustment_SelectedIndexChanged);
      // 
      // cbxCursorPosition
      // 
      bubbleHintInfo17.Text = resources.GetString("bubbleHintInfo17.Text");
      this.BubbleHints.SetBubbleHint(this.cbxCursorPosition, bubbleHintInfo17);
      this.cbxCursorPosition.EditValue = "";
      this.cbxCursorPosition.Location = new System.Drawing.Point(292, 240);
      this.cbxCursorPosition.Name = "cbxCursorPosition";
      this.cbxCursorPosition.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
      this.cbxCursorPosition.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbxCursorPosition.Size = new System.Drawing.Size(64, 22);
      this.cbxCursorPosition.TabIndex = 0;
      this.cbxCursorPosition.Visible = false;
      this.cbxCursorPosition.SelectedIndexChanged += new System.EventHandler(this.cbxCursorPosition_SelectedIndexChanged);
      // 
      // chkIndentSelection
      // 
      bubbleHintInfo18.Text = "If checked, the selection will be indented by one tab space.";
      this.BubbleHints.SetBubbleHint(this.chkIndentSelection, bubbleHintInfo18);
      this.chkIndentSelection.Location = new System.Drawing.Point(8, 220);
      this.chkIndentSelection.Name = "chkIndentSelection";
      this.chkIndentSelection.Properties.Caption = "Indent selection";
      this.chkIndentSelection.Size = new System.Drawing.Size(176, 18);
      this.chkIndentSelection.TabIndex = 16;
      this.chkIndentSelection.CheckedChanged += new System.EventHandler(this.chkIndentSelection_CheckedChanged);
      // 
      // lblCursorPosition
      // 
      this.lblCursorPosition.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblCursorPosition, bubbleHintInfo19);
      this.lblCursorPosition.Location = new System.Drawing.Point(200, 244);
      this.lblCursorPosition.Name = "lblCursorPosition";
      this.lblCursorPosition.Size = new System.Drawing.Size(78, 13);
      this.lblCursorPosition.TabIndex = 22;
      this.lblCursorPosition.Text = "Caret position:";
      this.lblCursorPosition.Visible = false;
      // 
      // lblSelectionAdjustment
      // 
      this.lblSelectionAdjustment.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblSelectionAdjustment, bubbleHintInfo20);
      this.lblSelectionAdjustment.Location = new System.Drawing.Point(4, 244);
      this.lblSelectionAdjustment.Name = "lblSelectionAdjustment";
      this.lblSelectionAdjustment.Size = new System.Drawing.Size(111, 13);
      this.lblSelectionAdjustment.TabIndex = 20;
      this.lblSelectionAdjustment.Text = "Selection adjustment:";
      this.lblSelectionAdjustment.Visible = false;
      // 
      // txtCaption
      // 
      this.txtCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo21.Text = "The caption determines what the embedding is called in the Embeddings menu.";
      this.BubbleHints.SetBubbleHint(this.txtCaption, bubbleHintInfo21);
      this.txtCaption.Location = new System.Drawing.Point(68, 34);
      this.txtCaption.Name = "txtCaption";
      this.txtCaption.Size = new System.Drawing.Size(334, 20);
      this.txtCaption.TabIndex = 3;
      this.txtCaption.TextChanged += new System.EventHandler(this.txtCaption_TextChanged);
      // 
      // lblCaption
      // 
      this.lblCaption.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblCaption, bubbleHintInfo22);
      this.lblCaption.Location = new System.Drawing.Point(2, 38);
      this.lblCaption.Name = "lblCaption";
      this.lblCaption.Size = new System.Drawing.Size(48, 13);
      this.lblCaption.TabIndex = 2;
      this.lblCaption.Text = "Caption:";
      // 
      // txtName
      // 
      this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo23.Text = "The name of the embedding is used to assign a shortcut to it. Use a name that doe" +
          "sn\'t conflict with any other embeddings for this language.";
      this.BubbleHints.SetBubbleHint(this.txtName, bubbleHintInfo23);
      this.txtName.Location = new System.Drawing.Point(68, 4);
      this.txtName.Name = "txtName";
      this.txtName.Size = new System.Drawing.Size(334, 20);
      this.txtName.TabIndex = 1;
      this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
      // 
      // lblName
      // 
      this.lblName.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblName, bubbleHintInfo24);
      this.lblName.Location = new System.Drawing.Point(2, 8);
      this.lblName.Name = "lblName";
      this.lblName.Size = new System.Drawing.Size(38, 13);
      this.lblName.TabIndex = 0;
      this.lblName.Text = "Name:";
      // 
      // rgpPlaceRightText
      // 
      this.BubbleHints.SetBubbleHint(this.rgpPlaceRightText, bubbleHintInfo25);
      this.rgpPlaceRightText.Location = new System.Drawing.Point(207, 120);
      this.rgpPlaceRightText.Name = "rgpPlaceRightText";
      this.rgpPlaceRightText.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.rgpPlaceRightText.Properties.Appearance.Options.UseBackColor = true;
      this.rgpPlaceRightText.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(0, "End of line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-1, "End of code (skip whitespace)"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-2, "Align with longest line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-3, "Specified column")});
      this.rgpPlaceRightText.Size = new System.Drawing.Size(192, 96);
      this.rgpPlaceRightText.TabIndex = 14;
      this.rgpPlaceRightText.SelectedIndexChanged += new System.EventHandler(this.rgpPlaceRightText_SelectedIndexChanged);
      // 
      // lblPlaceRightText
      // 
      this.lblPlaceRightText.AutoSize = true;
      this.BubbleHints.SetBubbleHint(this.lblPlaceRightText, bubbleHintInfo26);
      this.lblPlaceRightText.Location = new System.Drawing.Point(200, 105);
      this.lblPlaceRightText.Name = "lblPlaceRightText";
      this.lblPlaceRightText.Size = new System.Drawing.Size(89, 13);
      this.lblPlaceRightText.TabIndex = 13;
      this.lblPlaceRightText.Text = "Place Right Text:";
      // 
      // OptEmbedding
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.BubbleHints.SetBubbleHint(this, bubbleHintInfo27);
      this.Controls.Add(this.pnlDetail);
      this.Controls.Add(this.Splitter);
      this.Controls.Add(this.bldMenu);
      this.Name = "OptEmbedding";
      this.Size = new System.Drawing.Size(548, 480);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptEmbedding_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptEmbedding_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptEmbedding_RestoreDefaults);
      this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.OptEmbedding_LanguageChange);
      this.CustomInitialization += new DevExpress.CodeRush.Core.OptionsPage.CustomInitializationEventHandler(this.OptEmbedding_CustomInitialization);
      this.Click += new System.EventHandler(this.OptEmbedding_Click);
      ((System.ComponentModel.ISupportInitialize)(this.BubbleHints)).EndInit();
      this.pnlDetail.ResumeLayout(false);
      this.pnlDetail.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edtEmbedding)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkModifyEmptyLines.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spnLeftColumn.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgpPlaceLeftText.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spnRightColumn.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbxSelectionAdjustment.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbxCursorPosition.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIndentSelection.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgpPlaceRightText.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// A cleared selection disables and blanks the controls. Otherwise the controls and the editor
    /// are filled inside an update block, so the change events raised by those assignments are
    /// ignored by the handlers.
    /// </summary>
    void bldMenu_SelectedItemChanged(object sender, Embedding oldEmbedding, Embedding newEmbedding) {
      if (bldMenu.SelectedItem == null) {
        DisableControls();
        return;
      }
      BeginUpdate();
      try {
        ChangeControlState(newEmbedding);
        edtEmbedding.SetEmbedding(newEmbedding);
      } finally {
        EndUpdate();
      }
    }
    /// <summary>
    /// Stores the combo's index as the caret position. It is skipped while controls are being
    /// filled or when nothing is selected.
    /// </summary>
    void cbxCursorPosition_SelectedIndexChanged(object sender, EventArgs ea) {
      if(IsUpdating)
        return; 
      Embedding curEmbedding = SelectedEmbedding;
      if(curEmbedding == null)
        return; 
      curEmbedding.CaretPosition = (PostEmbeddingCaretPosition) cbxCursorPosition.SelectedIndex;
    }
    void cbxSelectionAdjustment_SelectedIndexChanged(object sender, EventArgs ea) {
      if(IsUpdating)
        return; 
      Embedding curEmbedding = SelectedEmbedding;
      if(curEmbedding == null)
        return; 
      curEmbedding.AdjustSelection = (PostEmbeddingSelectionAdjustment) cbxSelectionAdjustment.SelectedIndex;
    }
    void chkIndentSelection_CheckedChanged(object aSender, EventArgs ea) {
      if(IsUpdating)
        return; 
      Embedding curEmbedding = SelectedEmbedding;
      if(curEmbedding == null)
        return; 
      curEmbedding.IndentSelection = chkIndentSelection.Checked;
    }
    /// <summary>
    /// Writes the whole collection under the page's current language.
    /// </summary>
    void OptEmbedding_CommitChanges(object aSender, OptionsPageStorageEventArgs ea) {
      using(DecoupledStorage curStorage = Storage) {
        curStorage.LanguageID = LanguageID;
        _Collection.SaveToStorage(curStorage);
      }
    }
    /// <summary>
    /// The old list must be saved under ea.OldLanguageID before _Collection is replaced. If the
    /// order were reversed, the new language's list would be written under the old language.
    /// </summary>
    void OptEmbedding_LanguageChange(object aSender, LanguageChangedEventArgs ea) {
      using(DecoupledStorage curStorage = Storage) {
        curStorage.LanguageID = ea.OldLanguageID;
        _Collection.SaveToStorage(curStorage);
      }
      _Collection = Embeddings.GetList(ea.LanguageID);
      bldMenu.SetCollection(_Collection);
      edtEmbedding.LanguageChanged(ea.LanguageID);
    }
    /// <summary>
    /// Looks up InitStr in the collection and selects the matching item. IndexOf returning -1 means
    /// no match, and the current selection then stays as it is.
    /// </summary>
    void OptEmbedding_CustomInitialization(object sender, CustomInitializationEventArgs ea) {
      if(ea == null || string.IsNullOrEmpty(ea.InitStr))
        return; 
      int embeddingIndex = _Collection.IndexOf(ea.InitStr);
      if(embeddingIndex > -1)
        bldMenu.SelectedIndex = embeddingIndex;
    }
    /// <summary>
    /// Each time the page is prepared it rebuilds the list through Reload.
    /// </summary>
    void OptEmbedding_PreparePage(object aSender, OptionsPageStorageEventArgs ea) {
      Reload();
    }
    void txtCaption_TextChanged(object aSender, EventArgs ea) {
      if(IsUpdating)
        return; 
      Embedding curEmbedding = SelectedEmbedding;
      if(curEmbedding == null)
        return; 
      curEmbedding.Caption = txtCaption.Text;
    }
    void txtName_TextChanged(object aSender, EventArgs ea) {
      if(IsUpdating)
        return; 
      Embedding curEmbedding = SelectedEmbedding;
      if(curEmbedding == null)
        return; 
      curEmbedding.Name = txtName.Text;
    }
    /// <summary>
    /// Maps the stored column codes onto the radio choices. For example, LeftColumn 12 selects
    /// "Specified column" with the spinner at 12, while LeftColumn 999999 selects "Start of code"
    /// with the spinner left at 1.
    /// </summary>
    private void AssignEmbeddingToControls(Embedding embedding) {
      txtName.Text = embedding.Name;
      txtCaption.Text = embedding.Caption;
      cbxSelectionAdjustment.SelectedIndex = (int) embedding.AdjustSelection;
      cbxCursorPosition.SelectedIndex = (int) embedding.CaretPosition;
      chkIndentSelection.Checked = embedding.IndentSelection;

      int leftColumn = embedding.LeftColumn;
      int leftSpecifiedColumn = 1;
      // Zero is treated like 1, so both show as "Start of line", whose item value is 1.
      if (leftColumn == 1 || leftColumn == 0) {
        rgpPlaceLeftText.SelectedIndex = 0;
      } else if (leftColumn == 999999) {
        rgpPlaceLeftText.SelectedIndex = 1;
      } else if (leftColumn == -2) {
        rgpPlaceLeftText.SelectedIndex = 2;
      } else {
        rgpPlaceLeftText.SelectedIndex = 3;
        leftSpecifiedColumn = leftColumn;
      }
      spnLeftColumn.Value = leftSpecifiedColumn;
      int rightColumn = embedding.RightColumn;
      int rightSpecifiedColumn = 1;
      // Right codes: 0 is end of line, -1 end of code and -2 longest line. Any other value is
      // taken as an explicit column.
      if (rightColumn == 0) {
        rgpPlaceRightText.SelectedIndex = 0;
      } else if (rightColumn == -1) {
        rgpPlaceRightText.SelectedIndex = 1;
      } else if (rightColumn == -2) {
        rgpPlaceRightText.SelectedIndex = 2;
      } else {
        rgpPlaceRightText.SelectedIndex = 3;
        rightSpecifiedColumn = rightColumn;
      }
      spnRightColumn.Value = rightSpecifiedColumn;
      chkModifyEmptyLines.Checked = embedding.ModifyEmptyLines;

      // Checks the picture matching the style. A style not listed here leaves the pictures
      // unchanged.
      switch (embedding.Style) {
        case DevExpress.CodeRush.Core.EmbeddingStyle.TopBottom:
          rbnTopBottom.Checked = true;
          break;
        case DevExpress.CodeRush.Core.EmbeddingStyle.LeftRight:
          rbnLeftRight.Checked = true;
          break;
        case DevExpress.CodeRush.Core.EmbeddingStyle.Surround:
          rbnAllSides.Checked = true;
          break;
        case DevExpress.CodeRush.Core.EmbeddingStyle.StartEnd:
          rbnStartEnd.Checked = true;
          break;
        case DevExpress.CodeRush.Core.EmbeddingStyle.LeftRightWithStartEnd:
          rnbLeftRightWithStartEnd.Checked = true;
          break;
      }
      edtEmbedding.Style = embedding.Style;
    }
    /// <summary>
    /// Only the main controls are disabled; the placement controls keep their current enabled
    /// state.
    /// </summary>
    public void DisableControls() {
      EnableMainControls(false);
      ZeroOutControls();
    }
    void ChangeControlState() {
      ChangeControlState(bldMenu.SelectedItem);
    }
    /// <summary>
    /// The placement controls are enabled only when an embedding exists and reports
    /// HasLeftRightSupport. The &amp;&amp; stops HasLeftRightSupport from being read on null.
    /// </summary>
    public void ChangeControlState(Embedding embedding) {
      bool shouldEnable = embedding != null;
      EnableMainControls(shouldEnable);
      EnableLeftRightControls(shouldEnable && embedding.HasLeftRightSupport);
      if (shouldEnable)
        AssignEmbeddingToControls(embedding);
      else
        ZeroOutControls();
    }
    /// <summary>
    /// Clears the text, combo and indent values and gives the editor a fresh Embedding, so it no
    /// longer holds the previous one. Radio groups, style pictures and the empty-lines check box
    /// are left as they are.
    /// </summary>
    void ZeroOutControls() {
      txtName.Text = string.Empty;
      txtCaption.Text = string.Empty;
      cbxSelectionAdjustment.SelectedIndex = -1;
      cbxCursorPosition.SelectedIndex = -1;
      chkIndentSelection.Checked = false;
      spnLeftColumn.Value = 0;
      spnRightColumn.Value = 0;
      edtEmbedding.SetEmbedding(new Embedding());
    }
    private void EnableMainControls(bool shouldEnable) {
      lblName.Enabled = shouldEnable;
      txtName.Enabled = shouldEnable;
      lblCaption.Enabled = shouldEnable;
      txtCaption.Enabled = shouldEnable;
      lblSelectionAdjustment.Enabled = shouldEnable;
      cbxSelectionAdjustment.Enabled = shouldEnable;
      lblCursorPosition.Enabled = shouldEnable;
      cbxCursorPosition.Enabled = shouldEnable;
      chkIndentSelection.Enabled = shouldEnable;
      edtEmbedding.Enabled = shouldEnable;
      lblStyle.Enabled = shouldEnable;
      rbnAllSides.Enabled = shouldEnable;
      rbnTopBottom.Enabled = shouldEnable;
      rbnLeftRight.Enabled = shouldEnable;
      rbnStartEnd.Enabled = shouldEnable;
      rnbLeftRightWithStartEnd.Enabled = shouldEnable;
    }
    private void EnableLeftRightControls(bool shouldEnable) {
      rgpPlaceLeftText.Enabled = shouldEnable;
      rgpPlaceRightText.Enabled = shouldEnable;
      chkModifyEmptyLines.Enabled = shouldEnable;
      lblPlaceLeftText.Enabled = shouldEnable;
      lblPlaceRightText.Enabled = shouldEnable;
      spnLeftColumn.Enabled = shouldEnable;
      spnRightColumn.Enabled = shouldEnable;
    }
    /// <summary>
    /// Resets the shared list, tells the editor the current language, then fetches that language's
    /// list and hands it to the menu builder.
    /// </summary>
    private void Reload() {
      Embeddings.ResetList();
      edtEmbedding.LanguageChanged(LanguageID);
      _Collection = Embeddings.GetList(LanguageID);
      bldMenu.SetCollection(_Collection);
      edtEmbedding.SetFonts();
    }
    /// <summary>
    /// Disposes the container that owns the bubble hint controller and the tooltip, then the base
    /// page.
    /// </summary>
    protected override void Dispose(bool aDisposing) {
      if(aDisposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(aDisposing);
    }
    /// <summary>
    /// An options change rebuilds the list the same way PreparePage does.
    /// </summary>
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
      Reload();
    }
    #region Helpers
    protected Embedding SelectedEmbedding {
      get { return bldMenu.SelectedItem; }
    }
    #endregion
    #region Helpers
    /// <summary>
    /// Nesting counter behind IsUpdating. Each BeginUpdate needs a matching EndUpdate in a finally
    /// block; if one is missed, IsUpdating stays true and every later edit is ignored.
    /// </summary>
    int _UpdateCount;
    public void BeginUpdate() {
      _UpdateCount++;
    }
    public void EndUpdate() {
      _UpdateCount--;
    }
    System.Windows.Forms.Panel pnlDetail;
    EmbeddingPicture rbnStartEnd;
    EmbeddingPicture rbnLeftRight;
    EmbeddingPicture rbnTopBottom;
    EmbeddingPicture rbnAllSides;
    System.Windows.Forms.Label lblStyle;
    private System.Windows.Forms.ToolTip toolTip1;
    EmbeddingPicture rnbLeftRightWithStartEnd;

    /// <summary>
    /// Stores the spinner value, then switches the radio group to "Specified column" inside an
    /// update block. That keeps its handler from storing the column a second time.
    /// </summary>
    private void spnLeftColumn_EditValueChanged(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      var embedding = SelectedEmbedding;
      if (embedding == null)
        return;
      embedding.LeftColumn = (int)spnLeftColumn.Value;
      BeginUpdate();
      try {
        rgpPlaceLeftText.SelectedIndex = 3;
      } finally {
        EndUpdate();
      }
    }
    private void spnRightColumn_EditValueChanged(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      var embedding = SelectedEmbedding;
      if (embedding == null)
        return;
      embedding.RightColumn = (int)spnRightColumn.Value;
      BeginUpdate();
      try {
        rgpPlaceRightText.SelectedIndex = 3;
      } finally {
        EndUpdate();
      }
    }
    private void chkModifyEmptyLines_CheckedChanged(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      var embedding = SelectedEmbedding;
      if (embedding == null)
        return;
      embedding.ModifyEmptyLines = chkModifyEmptyLines.Checked;
    }
    /// <summary>
    /// Each style picture routes through the Style setter, which does nothing when the style is
    /// unchanged.
    /// </summary>
    private void rbnAllSides_Click(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      Style = EmbeddingStyle.Surround;
    }
    private void OptEmbedding_Click(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      Style = EmbeddingStyle.TopBottom;
    }
    private void rbnLeftRight_Click(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      Style = EmbeddingStyle.LeftRight;
    }
    private void rbnStartEnd_Click(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      Style = EmbeddingStyle.StartEnd;
    }
    private void rnbLeftRightWithStartEnd_Click(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      Style = EmbeddingStyle.LeftRightWithStartEnd;
    }
    /// <summary>
    /// Index 3 takes the spinner's column. Any other item stores its own value, for example 999999
    /// for "Start of code" or -2 for "Align with first line".
    /// </summary>
    private void rgpPlaceLeftText_SelectedIndexChanged(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      var embedding = SelectedEmbedding;
      if (embedding == null)
        return;
      if (rgpPlaceLeftText.SelectedIndex == 3) {
        embedding.LeftColumn = (int)spnLeftColumn.Value;
      } else {
        embedding.LeftColumn = (int)rgpPlaceLeftText.EditValue;
      }
    }
    private void rgpPlaceRightText_SelectedIndexChanged(object sender, System.EventArgs e) {
      if (IsUpdating)
        return;
      var embedding = SelectedEmbedding;
      if (embedding == null)
        return;
      if (rgpPlaceRightText.SelectedIndex == 3) {
        embedding.RightColumn = (int)spnRightColumn.Value;
      } else {
        embedding.RightColumn = (int)rgpPlaceRightText.EditValue;
      }
    }
    #endregion
    #region Properties
    public bool BarVisible {
      get {
        return bldMenu.BarVisible;
      }
    }
    /// <summary>
    /// Sets the editor first, then copies the style into the selected embedding. It then re-enables
    /// the placement controls according to whether the new style supports left/right text. With no
    /// selection, only the editor changes.
    /// </summary>
    public EmbeddingStyle Style {
      get => edtEmbedding.Style;
      set {
        if (edtEmbedding.Style == value)
          return;
        edtEmbedding.Style = value;
        var embedding = SelectedEmbedding;
        if (embedding == null)
          return;
        embedding.Style = edtEmbedding.Style;
        EnableLeftRightControls(embedding.HasLeftRightSupport);
      }
    }
    /// <summary>
    /// True while at least one BeginUpdate is still open.
    /// </summary>
    public bool IsUpdating {
      get {
        return _UpdateCount > 0;
      }
    }
    #endregion
    /// <summary>
    /// Replaces the list with the defaults for the page's language; a null default list keeps the
    /// current one. Nothing is saved here; the commit handler writes the list.
    /// </summary>
    private void OptEmbedding_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      EmbeddingCollection defaultCollection = Embeddings.GetDefaultList(ea.Page.LanguageID);
      if (defaultCollection == null)
        return;
      _Collection = defaultCollection;
      bldMenu.SetCollection(_Collection);
    }
  }
}
