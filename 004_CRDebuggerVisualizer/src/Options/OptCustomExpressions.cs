/*
 * An options page for editing a list of dynamic expressions, each a type and template pair with
 * default and enabled flags. The list is loaded from CodeRush decoupled storage into a
 * DynamicExpressionList that is bound to a tree list. Edits in the text and check editors call
 * UpdateExpressionUI, which enables or disables the Add, Replace and Delete buttons. CommitChanges
 * writes the list back to storage. _UpdatingUI guards against re-entrance while controls are
 * filled by code, and _TextChanged with _EntryNode tracks typed edits so that a focus change or
 * commit can offer to apply them to the entry being edited.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
namespace CR_DebuggerVisualizer.Options
{
    [UserLevel(UserLevel.Advanced)]
    public class OptCustomExpressions : OptionsPage
    {
        /// <summary>
        /// The list bound as the tree's data source; it is null until the first Reload, and Add,
        /// Replace and Delete return early while it is null.
        /// </summary>
        private DynamicExpressionList _List;
        /// <summary>
        /// Set while ClearControls or UpdateUI writes to controls, so a nested call returns at
        /// once; btnReplaceItem_Click also ignores clicks while it is set.
        /// </summary>
        private bool _UpdatingUI;
        /// <summary>
        /// Only KeyPress handlers set this, so text filled in by code never counts as a change; it
        /// is cleared when edits are applied, added or prompted about.
        /// </summary>
        private bool _TextChanged;
        /// <summary>
        /// The node that was focused at the last key press, so that a prompt raised after focus has
        /// moved applies the edits to the entry that was being edited rather than the newly focused
        /// one.
        /// </summary>
        private TreeListNode _EntryNode;
        #region Constructors & Destructors

        public OptCustomExpressions()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region Category / Page

        /// <summary>
        /// Together with GetPageName this forms the Storage key and FullPath, e.g. Editor\Debug
        /// plus Dynamic Expressions gives Editor\Debug\Dynamic Expressions.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Debug";
        }

        public static string GetPageName()
        {
            return @"Dynamic Expressions";
        }

        #endregion

        /// <summary>
        /// Clears the editors, binds a freshly loaded list and then fills the editors from the
        /// focused node, so any edits not yet saved to storage are discarded.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            ClearControls();
            BindTreeList(storage);

            UpdateUI();
        }
        /// <summary>
        /// Setting DataSource to null detaches the old list before BindTreeList binds a new one.
        /// </summary>
        private void ClearControls()
        {
            if (_UpdatingUI)
                return;
            _UpdatingUI = true;
            try
            {
                treeList.DataSource = null;
                txtType.Text = string.Empty;
                memoTemplate.Text = string.Empty;
                ceIsDefault.Checked = false;
                ceIsEnabled.Checked = false;
            }
            finally
            {
                _UpdatingUI = false;
            }
        }

        private void UpdateUI()
        {
            if (_UpdatingUI)
                return;
            _UpdatingUI = true;
            try
            {
                if (treeList.FocusedNode != null)
                {
                    // If nothing is focused the editors keep their values; a record that is not a
                    // DynamicExpression gives null, which clears them.
                    var values = treeList.GetDataRecordByNode(treeList.FocusedNode) as DynamicExpression;
                    SetTextBoxValues(values);
                }
                // Runs after the editors are filled so the buttons reflect the focused entry's
                // values.
                UpdateExpressionUI();
            }
            finally
            {
                _UpdatingUI = false;
            }
        }
        /// <summary>
        /// Null clears all four editors the same way ClearControls does.
        /// </summary>
        private void SetTextBoxValues(DynamicExpression expression)
        {
            if (expression == null)
            {
                txtType.Text = string.Empty;
                memoTemplate.Text = string.Empty;
                ceIsDefault.Checked = false;
                ceIsEnabled.Checked = false;
                return;
            }
            txtType.Text = expression.Type;
            memoTemplate.Text = expression.Template;
            ceIsDefault.Checked = expression.IsDefault;
            ceIsEnabled.Checked = expression.IsEnabled;
        }

        /// <summary>
        /// Add is enabled only when a list exists, both fields are non-blank and the pair is not in
        /// the list; e.g. with ("Foo", "{x}") already present, typing Foo and {x} disables Add, and
        /// changing the template to {y} enables it unless that pair exists too.
        /// </summary>
        private void UpdateExpressionUI()
        {
            var list = _List;
            string type = txtType.Text;
            string temlpate = memoTemplate.Text;
            bool isValidEntry = (list != null) &&
                !string.IsNullOrWhiteSpace(type) && !string.IsNullOrWhiteSpace(temlpate);
            if (isValidEntry == false || list.Contains(type, temlpate))
                btnNewItem.Enabled = false;
            else
                btnNewItem.Enabled = true;
            // Delete depends only on a focused entry, even though the click removes every selected
            // row.
            var activeEntry = GetActiveDynamicExpression();
            if (activeEntry == null)
                btnDeleteItem.Enabled = false;
            else
                btnDeleteItem.Enabled = true;
            // Replace is enabled when the entry is valid, a node is focused, the type/template
            // pair does not collide with another entry (keeping the focused entry's own pair is allowed), and at
            // least one field differs from the focused entry.
            if (isValidEntry && activeEntry != null && (list.Contains(type, temlpate) == false || (activeEntry.Type == type && activeEntry.Template == temlpate)) &&
                (activeEntry.Type != type || activeEntry.Template != temlpate || activeEntry.IsDefault != ceIsDefault.Checked || activeEntry.IsEnabled != ceIsEnabled.Checked))
                btnReplaceItem.Enabled = true;
            else
                btnReplaceItem.Enabled = false;
        }

        /// <summary>
        /// Returns null when nothing is focused or the record is not a DynamicExpression.
        /// </summary>
        private DynamicExpression GetActiveDynamicExpression()
        {
            if (treeList.FocusedNode == null)
                return null;
            return treeList.GetDataRecordByNode(treeList.FocusedNode) as DynamicExpression;
        }

        private void BindTreeList(DecoupledStorage storage)
        {
            _List = new DynamicExpressionList();
            _List.LoadFromStorage(storage);
            treeList.DataSource = _List;
        }
        /// <summary>
        /// Prompts only after typing and only when Replace was last computed as enabled. The flag
        /// is cleared first so each run of typing prompts at most once; answering No leaves the
        /// entry unchanged.
        /// </summary>
        private void CheckTextChange()
        {
            if (_TextChanged)
            {
                _TextChanged = false;
                if (btnReplaceItem.Enabled)
                {
                    const string WARNING = "Do you want to save changes?";
                    const string HEADER = "Type or template was changed";
                    // Parent is the owner window for the message box.
                    if (MessageBox.Show(Parent, WARNING, HEADER, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        ReplaceItem(_EntryNode);
                }
            }
        }

        /// <summary>
        /// Clears the pending-change flag first, then copies the editor values into the existing
        /// entry in place.
        /// </summary>
        private void ReplaceItem(TreeListNode entryNode)
        {
            _TextChanged = false;
            var entry = treeList.GetDataRecordByNode(entryNode) as DynamicExpression;
            string type = txtType.Text;
            string template = memoTemplate.Text;
            var list = _List;
            if (list == null)
                return;
            // Returns without changing anything when the typed pair already exists in the list and
            // the typed type differs from the entry's type.
            if (list.Contains(type, template) && entry.Type != type)
                return;
            entry.Type = type;
            entry.Template = template;
            entry.IsDefault = ceIsDefault.Checked;
            entry.IsEnabled = ceIsEnabled.Checked;
            // The entry now matches the editors, so this recomputation turns Replace off.
            UpdateExpressionUI();
        }

        #region Event Handling

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }
        /// <summary>
        /// CheckTextChange runs before saving so that a pending typed edit can be applied and
        /// included in the stored list.
        /// </summary>
        private void OptCustomExpressions_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            CheckTextChange();
            _List.SaveToStorage(ea.Storage);
            ea.Storage.UpdateStorage();
        }
        private void OptCustomExpressions_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }
        /// <summary>
        /// Builds a new entry from the editors and adds it to the bound list.
        /// </summary>
        private void btnNewItem_Click(object sender, EventArgs e)
        {
            var list = _List;
            if (list == null)
                return;
            string type = txtType.Text;
            string template = memoTemplate.Text;
            bool isDefault = ceIsDefault.Checked;
            // New entries are always enabled, whatever the Enabled check box shows.
            bool isEnabled = true;
            _TextChanged = false;
            DynamicExpression dynamicExpression = new DynamicExpression()
            {
                Type = type,
                Template = template,
                IsDefault = isDefault,
                IsEnabled = isEnabled
            };
            list.Add(dynamicExpression);
            UpdateUI();
            // Returns focus to the type editor, ready for the next entry.
            txtType.Focus();
        }
        private void btnReplaceItem_Click(object sender, EventArgs e)
        {
            if (_UpdatingUI)
                return;
            var entryNode = treeList.FocusedNode;
            if (entryNode == null)
                return;
            ReplaceItem(entryNode);
        }
        private void btnDeleteItem_Click(object sender, EventArgs e)
        {
            var list = _List;
            if (list == null)
                return;
            var selection = treeList.Selection;
            if (selection == null)
                return;
            // Goes from last to first so that, if removing entries shrinks the selection, the
            // indices not yet visited stay valid.
            for (int i = selection.Count - 1; i >= 0; i--)
            {
                var selectedNode = selection[i];
                var dynamicExpression = treeList.GetDataRecordByNode(selectedNode) as DynamicExpression;
                list.Remove(dynamicExpression);
            }
            UpdateUI();
        }

        private void treeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Must come before UpdateUI, which overwrites the editors with the new node's values
            // and would otherwise lose the typed text.
            CheckTextChange();
            UpdateUI();
        }
        private void txtType_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Records the entry being edited at the moment of typing.
            _EntryNode = treeList.FocusedNode;
            _TextChanged = true;
        }
        private void memoTemplate_KeyPress(object sender, KeyPressEventArgs e)
        {
            _EntryNode = treeList.FocusedNode;
            _TextChanged = true;
        }
        /// <summary>
        /// Fires for both typed and code-set text, keeping the button states current either way.
        /// </summary>
        private void txtType_TextChanged(object sender, EventArgs e)
        {
            UpdateExpressionUI();
        }
        private void memoTemplate_TextChanged(object sender, EventArgs e)
        {
            UpdateExpressionUI();
        }
        private void ceIsDefault_CheckedChanged(object sender, EventArgs e)
        {
            UpdateExpressionUI();
        }
        private void ceIsEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateExpressionUI();
        }
        #endregion

        #region Command Helper Methods

        /// <summary>
        /// Opens the same storage this page uses, without needing a page instance.
        /// </summary>
        public static DecoupledStorage Storage => CodeRush.Options.GetStorage(GetCategory(), GetPageName());
        public override string Category => GetCategory();

        public override string PageName => GetPageName();

        public static string FullPath => GetCategory() + @"\" + GetPageName();


        public static void Show()
        {
            // Opens the options dialog at this page through its full path.
            CodeRush.Command.Execute("Options", FullPath);
        }

        #endregion
        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList treeList;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colTemplate;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteItem;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnReplaceItem;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewItem;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceIsDefault;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceIsEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colIsDefault;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colIsEnabled;
        /// <summary>
        /// The tree is not editable, so every change goes through the lower panel; MultiSelect lets
        /// Delete remove several rows, and the Type column sorts ascending.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colType = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colTemplate = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colIsDefault = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colIsEnabled = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.ceIsEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblTemplate = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lblType = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.memoTemplate = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.ceIsDefault = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.txtType = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnDeleteItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnReplaceItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnNewItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.splitterControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceIsEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTemplate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceIsDefault.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colType,
            this.colTemplate,
            this.colIsDefault,
            this.colIsEnabled});
            this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList.Location = new System.Drawing.Point(0, 0);
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.AutoChangeParent = false;
            this.treeList.OptionsBehavior.AutoFocusNewNode = true;
            this.treeList.OptionsBehavior.AutoSelectAllInEditor = false;
            this.treeList.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.treeList.OptionsBehavior.Editable = false;
            this.treeList.OptionsBehavior.ExpandNodeOnDrag = false;
            this.treeList.OptionsBehavior.KeepSelectedOnClick = false;
            this.treeList.OptionsBehavior.MoveOnEdit = false;
            this.treeList.OptionsBehavior.ShowToolTips = false;
            this.treeList.OptionsMenu.EnableColumnMenu = false;
            this.treeList.OptionsMenu.EnableFooterMenu = false;
            this.treeList.OptionsSelection.MultiSelect = true;
            this.treeList.OptionsView.ShowButtons = false;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowRoot = false;
            this.treeList.Size = new System.Drawing.Size(530, 273);
            this.treeList.TabIndex = 0;
            this.treeList.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
            // 
            // colType
            // 
            this.colType.Caption = "Type";
            this.colType.FieldName = "Type";
            this.colType.Name = "colType";
            this.colType.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.colType.Visible = true;
            this.colType.VisibleIndex = 0;
            // 
            // colTemplate
            // 
            this.colTemplate.Caption = "Template";
            this.colTemplate.FieldName = "Template";
            this.colTemplate.Name = "colTemplate";
            this.colTemplate.Visible = true;
            this.colTemplate.VisibleIndex = 1;
            // 
            // colIsDefault
            // 
            this.colIsDefault.Caption = "Is Default";
            this.colIsDefault.FieldName = "IsDefault";
            this.colIsDefault.Name = "colIsDefault";
            this.colIsDefault.Visible = true;
            this.colIsDefault.VisibleIndex = 2;
            // 
            // colIsEnabled
            // 
            this.colIsEnabled.Caption = "Enabled";
            this.colIsEnabled.FieldName = "IsEnabled";
            this.colIsEnabled.Name = "colIsEnabled";
            this.colIsEnabled.Visible = true;
            this.colIsEnabled.VisibleIndex = 3;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.ceIsEnabled);
            this.panelControl1.Controls.Add(this.lblTemplate);
            this.panelControl1.Controls.Add(this.lblType);
            this.panelControl1.Controls.Add(this.memoTemplate);
            this.panelControl1.Controls.Add(this.ceIsDefault);
            this.panelControl1.Controls.Add(this.txtType);
            this.panelControl1.Controls.Add(this.btnDeleteItem);
            this.panelControl1.Controls.Add(this.btnReplaceItem);
            this.panelControl1.Controls.Add(this.btnNewItem);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl1.Location = new System.Drawing.Point(0, 273);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(530, 207);
            this.panelControl1.TabIndex = 1;
            // 
            // ceIsEnabled
            // 
            this.ceIsEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ceIsEnabled.Location = new System.Drawing.Point(5, 149);
            this.ceIsEnabled.Name = "ceIsEnabled";
            this.ceIsEnabled.Properties.Caption = "Enable this expression for evaluation";
            this.ceIsEnabled.Size = new System.Drawing.Size(304, 19);
            this.ceIsEnabled.TabIndex = 8;
            this.ceIsEnabled.CheckedChanged += new System.EventHandler(this.ceIsEnabled_CheckedChanged);
            // 
            // lblTemplate
            // 
            this.lblTemplate.Location = new System.Drawing.Point(5, 33);
            this.lblTemplate.Name = "lblTemplate";
            this.lblTemplate.Size = new System.Drawing.Size(101, 13);
            this.lblTemplate.TabIndex = 7;
            this.lblTemplate.Text = "Expression template:";
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(5, 11);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(28, 13);
            this.lblType.TabIndex = 6;
            this.lblType.Text = "Type:";
            // 
            // memoTemplate
            // 
            this.memoTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoTemplate.EditValue = "";
            this.memoTemplate.Location = new System.Drawing.Point(5, 52);
            this.memoTemplate.Name = "memoTemplate";
            this.memoTemplate.Size = new System.Drawing.Size(520, 67);
            this.memoTemplate.TabIndex = 5;
            this.memoTemplate.TextChanged += new System.EventHandler(this.memoTemplate_TextChanged);
            this.memoTemplate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.memoTemplate_KeyPress);
            // 
            // ceIsDefault
            // 
            this.ceIsDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ceIsDefault.Location = new System.Drawing.Point(5, 125);
            this.ceIsDefault.Name = "ceIsDefault";
            this.ceIsDefault.Properties.Caption = "Use this template as default for inline expression values";
            this.ceIsDefault.Size = new System.Drawing.Size(400, 19);
            this.ceIsDefault.TabIndex = 4;
            this.ceIsDefault.CheckedChanged += new System.EventHandler(this.ceIsDefault_CheckedChanged);
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.EditValue = "";
            this.txtType.Location = new System.Drawing.Point(39, 7);
            this.txtType.Name = "txtType";
            this.txtType.Size = new System.Drawing.Size(486, 20);
            this.txtType.TabIndex = 3;
            this.txtType.TextChanged += new System.EventHandler(this.txtType_TextChanged);
            this.txtType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtType_KeyPress);
            // 
            // btnDeleteItem
            // 
            this.btnDeleteItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteItem.Location = new System.Drawing.Point(167, 174);
            this.btnDeleteItem.Name = "btnDeleteItem";
            this.btnDeleteItem.Size = new System.Drawing.Size(75, 23);
            this.btnDeleteItem.TabIndex = 2;
            this.btnDeleteItem.Text = "D&elete";
            this.btnDeleteItem.Click += new System.EventHandler(this.btnDeleteItem_Click);
            // 
            // btnReplaceItem
            // 
            this.btnReplaceItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReplaceItem.Location = new System.Drawing.Point(86, 174);
            this.btnReplaceItem.Name = "btnReplaceItem";
            this.btnReplaceItem.Size = new System.Drawing.Size(75, 23);
            this.btnReplaceItem.TabIndex = 1;
            this.btnReplaceItem.Text = "&Replace";
            this.btnReplaceItem.Click += new System.EventHandler(this.btnReplaceItem_Click);
            // 
            // btnNewItem
            // 
            this.btnNewItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNewItem.Location = new System.Drawing.Point(5, 174);
            this.btnNewItem.Name = "btnNewItem";
            this.btnNewItem.Size = new System.Drawing.Size(75, 23);
            this.btnNewItem.TabIndex = 0;
            this.btnNewItem.Text = "&Add";
            this.btnNewItem.Click += new System.EventHandler(this.btnNewItem_Click);
            // 
            // splitterControl1
            // 
            this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterControl1.Location = new System.Drawing.Point(0, 261);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(530, 12);
            this.splitterControl1.TabIndex = 2;
            this.splitterControl1.TabStop = false;
            // 
            // OptCustomExpressions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.treeList);
            this.Controls.Add(this.panelControl1);
            this.Name = "OptCustomExpressions";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCustomExpressions_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCustomExpressions_PreparePage);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceIsEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTemplate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceIsDefault.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }


}
