/*
 * A dialog that shows every group and setting of a color scheme in a tree and lets the user pick
 * the setting another one should be bound to. The constructor fills the tree through
 * ColorTreeListBuilder and then focuses the node of the target item's current binding. Each focus
 * change re-evaluates whether OK may be pressed. After the dialog closes, ResultBinding reads the
 * ColorSettingOptItem kept in the Tag of the focused node. Nodes whose Tag is not such an item
 * stand for no setting and yield null.
 */
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.Windows.Forms;

namespace WelbeVik {
  public class BindingDialog : XtraForm {
    public BindingDialog(ColorSettingOptScheme scheme, ColorSettingOptItem targetItem) {
      InitializeComponent();
      _Scheme = scheme;
      _TargetItem = targetItem;
      ColorTreeListBuilder.BuildTreeList(scheme, trlColorGroups);
      // The current binding is resolved by group and setting name through the scheme; if it
      // doesn't resolve, or no node holds the resolved item, the tree's default focus is left as
      // it is.
      if (targetItem != null)
        FosuseNode(targetItem.BindingColorGroup, targetItem.BindingColorSetting);
    }

    TreeListNode FindNode(ColorSettingOptItem item) {
      if (item == null)
        return null;
      // Tag is compared by reference, so only a node holding the very instance the scheme returned
      // is found.
      return TreeListNodeUtils.FindNode(trlColorGroups, (node) => (node != null) && node.Tag == item);
    }

    void FosuseNode(string bindingGroup, string bindingSetting) {
      ColorSettingOptItem item = _Scheme.GetColorSetting(bindingGroup, bindingSetting);
      if (item == null)
        return;
      TreeListNode node = FindNode(item);
      if (node == null)
        return;
      trlColorGroups.SetFocusedNode(node);
    }

    ColorSettingOptItem GetSettingItem(TreeListNode node) {
      if (node == null)
        return null;
      return node.Tag as ColorSettingOptItem;
    }

    void UpdateButtonOkState() {
      ColorSettingOptItem focusedItem = GetSettingItem(trlColorGroups.FocusedNode);
      // Without a target, or with a target that has no provider, OK is enabled even when the
      // focused node carries no setting. Otherwise OK is disabled for such nodes, for the target
      // itself, and for any setting whose binding would lead back to the target.
      if ((_TargetItem == null) || (_TargetItem.Provider == null))
        btnOk.Enabled = true;
      else
        btnOk.Enabled = (focusedItem != null) 
          && (focusedItem != _TargetItem) 
          && (!_TargetItem.Provider.IsClosedLoopBinding(focusedItem.Provider));
    }

    void trlColorGroups_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs ea) {
      // The Name column keeps its default editor. For rows without a setting item, the editor of
      // every other column is cleared so those rows show nothing there.
      if (ea.Column == cmnNodes)
        return;
      ColorSettingOptItem item = GetSettingItem(ea.Node);
      if (item == null) {
        ea.RepositoryItem = null;
        return;
      }
      // Setting rows show their color through a read-only color picker; the Redirection column
      // keeps its default editor.
      if (ea.Column == cmnColor) {
        RepositoryItemColorPickEdit edit = new RepositoryItemColorPickEdit();
        ea.RepositoryItem = edit;
        edit.ReadOnly = true;
      }
    }

    void trlColorGroups_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
      UpdateButtonOkState();
    }
    #region Designer Code
    private void InitializeComponent() {
      this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
      this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.btnOk = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.trlColorGroups = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
      this.cmnNodes = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
      this.cmnColor = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
      this.cmnRedirection = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
      this.riCheckEditRedirection = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trlColorGroups)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riCheckEditRedirection)).BeginInit();
      this.SuspendLayout();
      // 
      // panelControl1
      // 
      this.panelControl1.AutoSize = true;
      this.panelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.btnCancel);
      this.panelControl1.Controls.Add(this.btnOk);
      this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelControl1.Location = new System.Drawing.Point(0, 271);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Size = new System.Drawing.Size(348, 30);
      this.panelControl1.TabIndex = 0;
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(273, 4);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Tag = "";
      this.btnCancel.Text = "Cancel";
      // 
      // btnOk
      // 
      this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOk.Location = new System.Drawing.Point(191, 4);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 3;
      this.btnOk.Tag = "";
      this.btnOk.Text = "OK";
      // 
      // trlColorGroups
      // 
      this.trlColorGroups.Appearance.GroupButton.ForeColor = System.Drawing.Color.DodgerBlue;
      this.trlColorGroups.Appearance.GroupButton.Options.UseForeColor = true;
      this.trlColorGroups.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
      this.trlColorGroups.Appearance.SelectedRow.Options.UseBackColor = true;
      this.trlColorGroups.Appearance.TreeLine.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
      this.trlColorGroups.Appearance.TreeLine.Options.UseForeColor = true;
      this.trlColorGroups.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.cmnNodes,
            this.cmnColor,
            this.cmnRedirection});
      this.trlColorGroups.Dock = System.Windows.Forms.DockStyle.Fill;
      this.trlColorGroups.Location = new System.Drawing.Point(0, 0);
      this.trlColorGroups.Name = "trlColorGroups";
      this.trlColorGroups.OptionsBehavior.Editable = false;
      this.trlColorGroups.OptionsPrint.UsePrintStyles = true;
      this.trlColorGroups.OptionsView.ShowHorzLines = false;
      this.trlColorGroups.OptionsView.ShowIndentAsRowStyle = true;
      this.trlColorGroups.OptionsView.ShowIndicator = false;
      this.trlColorGroups.OptionsView.ShowVertLines = false;
      this.trlColorGroups.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.riCheckEditRedirection});
      this.trlColorGroups.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraTreeList.ShowButtonModeEnum.Default;
      this.trlColorGroups.Size = new System.Drawing.Size(348, 271);
      this.trlColorGroups.TabIndex = 1;
      this.trlColorGroups.CustomNodeCellEdit += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetCustomNodeCellEditEventHandler(this.trlColorGroups_CustomNodeCellEdit);
      this.trlColorGroups.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.trlColorGroups_FocusedNodeChanged);
      // 
      // cmnNodes
      // 
      this.cmnNodes.Caption = "Name";
      this.cmnNodes.FieldName = "Name";
      this.cmnNodes.Name = "cmnNodes";
      this.cmnNodes.OptionsColumn.AllowEdit = false;
      this.cmnNodes.OptionsColumn.AllowMove = false;
      this.cmnNodes.OptionsColumn.AllowMoveToCustomizationForm = false;
      this.cmnNodes.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
      this.cmnNodes.Visible = true;
      this.cmnNodes.VisibleIndex = 0;
      // 
      // cmnColor
      // 
      this.cmnColor.Caption = "Color";
      this.cmnColor.FieldName = "Color";
      this.cmnColor.Name = "cmnColor";
      this.cmnColor.Visible = true;
      this.cmnColor.VisibleIndex = 1;
      // 
      // cmnRedirection
      // 
      this.cmnRedirection.Caption = "Redirection";
      this.cmnRedirection.FieldName = "Redirection";
      this.cmnRedirection.Name = "cmnRedirection";
      // 
      // riCheckEditRedirection
      // 
      this.riCheckEditRedirection.AutoHeight = false;
      this.riCheckEditRedirection.Name = "riCheckEditRedirection";
      // 
      // BindingDialog
      // 
      this.AcceptButton = this.btnOk;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(348, 301);
      this.Controls.Add(this.trlColorGroups);
      this.Controls.Add(this.panelControl1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BindingDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "All Color Groups";
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.trlColorGroups)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riCheckEditRedirection)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    /// <summary>
    /// Returns null once the form is disposed. Otherwise it returns the focused node's item, which
    /// is also null when a node without a setting is focused.
    /// </summary>
    public ColorSettingOptItem ResultBinding {
      get { return 
        ((trlColorGroups == null) || IsDisposed)
        ? null
        : GetSettingItem(trlColorGroups.FocusedNode);
        }
    }

    DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
    DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOk;
    DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList trlColorGroups;
    DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnNodes;
    DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnColor;
    DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnRedirection;
    DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEditRedirection;
    DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
    ColorSettingOptScheme _Scheme;
    ColorSettingOptItem _TargetItem;
  }
}
