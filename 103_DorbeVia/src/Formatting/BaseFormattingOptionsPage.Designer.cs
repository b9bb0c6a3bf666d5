using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace DorbeVia.Formatting {
  partial class BaseFormattingOptionsPage {

    public static DecoupledStorage Storage {
      get {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    public static DecoupledStorage GetStorage(FormattingCategory category) {
      return CodeRush.Options.GetStorage(GetCategory(), GetFormattingCategoryName(category));
    }
    public override string Category {
      get { return GetCategory(); }
    }

    public override string PageName {
      get { return GetPageName(); }
    }

    public static string FullPath {
      get { return GetCategory() + @"\" + GetPageName(); }
    }

    public static void Show() {
      CodeRush.Command.Execute("Options", FullPath);
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.treeList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
      this.columnValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
      this.toolTipController1 = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.codeView = new DevExpress.CodeRush.UserControls.CodeView();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // treeList
      // 
      this.treeList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.columnValue});
      this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeList.Location = new System.Drawing.Point(0, 0);
      this.treeList.Name = "treeList";
      this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.treeList.OptionsSelection.EnableAppearanceFocusedRow = false;
      this.treeList.OptionsView.ShowColumns = false;
      this.treeList.OptionsView.ShowHorzLines = false;
      this.treeList.OptionsView.ShowIndicator = false;
      this.treeList.OptionsView.ShowVertLines = false;
      this.treeList.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraTreeList.ShowButtonModeEnum.Default;
      this.treeList.Size = new System.Drawing.Size(530, 332);
      this.treeList.TabIndex = 0;
      this.treeList.CustomNodeCellEdit += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeList_CustomNodeCellEdit);
      this.treeList.BeforeFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeFocusNodeEventHandler(this.treeList_BeforeFocusNode);
      this.treeList.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
      this.treeList.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeList_CustomDrawNodeCell);
      this.treeList.CustomDrawEmptyArea += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawEmptyAreaEventHandler(this.treeList_CustomDrawEmptyArea);
      this.treeList.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeList_ShowingEditor);
      this.treeList.ToolTipController = this.toolTipController1;
      // 
      // columnValue
      // 
      this.columnValue.AllowIncrementalSearch = false;
      this.columnValue.FieldName = "Value";
      this.columnValue.MinWidth = 30;
      this.columnValue.Name = "columnValue";
      this.columnValue.OptionsColumn.AllowMove = false;
      this.columnValue.OptionsColumn.AllowMoveToCustomizationForm = false;
      this.columnValue.OptionsColumn.AllowSort = false;
      this.columnValue.OptionsColumn.ShowInCustomizationForm = false;
      this.columnValue.Visible = true;
      this.columnValue.VisibleIndex = 0;
      this.columnValue.Width = 138;
      // 
      // toolTipController1
      // 
      this.toolTipController1.GetActiveObjectInfo += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(0, 0);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.splitContainer1.Panel1.Controls.Add(this.treeList);
      this.splitContainer1.Panel2.Controls.Add(this.codeView);
      this.splitContainer1.Size = new System.Drawing.Size(530, 480);
      this.splitContainer1.SplitterDistance = 332;
      this.splitContainer1.TabIndex = 2;
      // 
      // codeView
      // 
      this.codeView.BorderColor = System.Drawing.Color.Empty;
      this.codeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.codeView.LanguageID = null;
      this.codeView.LeftPixel = 0;
      this.codeView.Location = new System.Drawing.Point(0, 0);
      this.codeView.Name = "codeView";
      this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.codeView.Size = new System.Drawing.Size(530, 144);
      this.codeView.TabIndex = 0;
      this.codeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
      this.codeView.TopLine = 0;
      this.codeView.TransitionTime = 900;

      // 
      // BaseFormattingOptionsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.splitContainer1);
      this.Name = "BaseFormattingOptionsPage";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.BaseFormattingOptionsPage_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.BaseFormattingOptionsPage_PreparePage);
      this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.BaseFormattingOptionsPage_CancelChanges);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.BaseFormattingOptionsPage_RestoreDefaults);
      this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.BaseFormattingOptionsPage_LanguageChange);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    protected TreeList treeList;
    private SplitContainer splitContainer1;
    private CodeView codeView;
    private TreeListColumn columnValue;
    private ToolTipController toolTipController1;
  }
}
