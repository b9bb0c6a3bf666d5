/*
 * Backs an options page where the user keeps a list of key/value attributes, shown as rows in a
 * two-column tree and edited through the Key and Field value text boxes above it. Data flows from
 * option storage into the _UserAttrList collection (Reload), then into the tree (UpdateControls);
 * edits change tree nodes directly, and only on commit is the collection rebuilt from the tree
 * (UpdateSettings) and saved. The keys First Name, Middle Name and Last Name are fixed: they are
 * seeded when the list is empty and can be given new values but cannot be renamed or deleted.
 * Typing in a text box records the focused node in _PreviousNode and sets _TextChanged, and the
 * pending edit is applied to that node when focus moves or a text box is left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;


using System.Security.Principal;

namespace DX_UserInfo
{
    [UserLevel(UserLevel.Beginner)]
    public class OptUserInfo : OptionsPage
    {
        #region

        /// <summary>
        /// Creates the collection on first access, so the constructor and handlers can use it
        /// without a separate setup step.
        /// </summary>
        private UserAttrList _UserAttrList
        {
            get
            {
                if (_UsrAttr == null)
                    _UsrAttr = new UserAttrList();
                return _UsrAttr;
            }
        }

        #endregion
        #region Initialize/Finalize

        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Informative properties

        public static string GetCategory()
        {
            return "IDE";
        }

        public static string GetPageName()
        {
            return "User Info";
        }

        #endregion

        /// <summary>
        /// The storage is disposed as soon as loading ends, before the registration email step and
        /// the defaults check. An empty result after both steps seeds the three fixed keys, and the
        /// tree is always rebuilt last.
        /// </summary>
        private void Reload(DecoupledStorage decoupledStorage)
        {
            using (decoupledStorage)
            {
                _UserAttrList.LoadFrom(decoupledStorage);
            }
            UserInfoPlugIn.AddRegistrationEmail(_UserAttrList);
            if (_UserAttrList.Count < 1)
            {
                LoadDefaultsSettings();
            }
            UpdateControls();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// While either text box has focus, the commit only applies the typed edit to the focused
        /// node and keeps the dialog open. Otherwise the collection is rebuilt from the tree before
        /// saving, so rows added, changed or deleted in the tree are what gets stored.
        /// </summary>
        private void OptUserAttributesStrProvider_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            if (textBoxKey.Focused || textBoxField.Focused)
            {
                ea.CloseAfterCommitChanges = false;
                TreeListChangeRecord();
                return;
            }
                           
            UpdateSettings();
            using (DecoupledStorage decoupledStorage = ea.Storage)
                _UserAttrList.SaveTo(decoupledStorage);
        }

        private void OptUserAttributesStrProvider_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

       /// <summary>
       /// Seeds First Name with the current Windows account name when one is available, else with
       /// an empty string; the other two fixed keys always start empty.
       /// </summary>
       private void LoadDefaultsSettings()
        {
            WindowsIdentity wiCurrent = WindowsIdentity.GetCurrent();
            if(wiCurrent != null && wiCurrent.Name != String.Empty)
                _UserAttrList.Add(str_FirstName, wiCurrent.Name);
            else
                _UserAttrList.Add(str_FirstName, "");

            _UserAttrList.Add(str_MiddleName, "");
            _UserAttrList.Add(str_LastName, ""); 

        }

        /// <summary>
        /// The defaults exist only in memory and the tree until the page is committed.
        /// </summary>
        private void OptUserAttributesStrProvider_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            _UserAttrList.Clear();
            LoadDefaultsSettings();
            UpdateControls();
        }

        /// <summary>
        /// EndUnboundLoad sits in finally so the tree is not left in load mode if appending a node
        /// throws. Rows appear in the collection's index order.
        /// </summary>
        private void UpdateControls()
        {
            treeListRecords.BeginUnboundLoad();
            try
            {
                treeListRecords.Nodes.Clear();
                for (int i = 0; i < _UserAttrList.Count; i++)
                {
                    treeListRecords.AppendNode(new string[] { (string)_UserAttrList.GetKey(i), (string)_UserAttrList.GetByIndex(i) }, -1, -1, -1, -1);
                }
            }
            finally 
            {
                treeListRecords.EndUnboundLoad();
            }

        }

        /// <summary>
        /// The collection is cleared and refilled in tree order; a row whose key or value is null
        /// is dropped.
        /// </summary>
        private void UpdateSettings()
        {
            _UserAttrList.Clear();
            for (int i = 0; i < treeListRecords.Nodes.Count; i++)
            {
                string key = (string)treeListRecords.Nodes[i].GetValue(treeListRecords.Columns[0]);
                string val = (string)treeListRecords.Nodes[i].GetValue(treeListRecords.Columns[1]);
                if (key != null && val != null)
                    _UserAttrList.Add(key, val);
            }
        }

        private void btnNew_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
           AddNewRowToTheTreeList();
        }


        /// <summary>
        /// An empty key is ignored, and an existing key only focuses that row and shows a message.
        /// The new row is added to the tree alone and reaches the collection on commit.
        /// </summary>
        private void AddNewRowToTheTreeList()
        {
            if (textBoxKey.Text == String.Empty)
                return;
            TreeListNode tn = treeListRecords.FindNodeByFieldValue(str_Key, textBoxKey.Text);
            if (tn != null)
            {
                treeListRecords.SetFocusedNode(tn);
                MessageBox.Show(textBoxKey.Text + " field already exists", Parent.TopLevelControl.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            treeListRecords.BeginUnboundLoad();
            tn = treeListRecords.AppendNode(new string[] { textBoxKey.Text, textBoxField.Text }, -1, -1, -1, -1);
            treeListRecords.EndUnboundLoad();

            treeListRecords.SetFocusedNode(tn);
        }


        /// <summary>
        /// These three keys mark rows whose key may not be renamed and which may not be deleted.
        /// </summary>
        private bool IsKeyValueStatic(string key)
        {
            if (key == str_FirstName || key == str_MiddleName || key == str_LastName)
                return true;
            return false;
        }

        private void btnChange_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            TreeListChangeRecord();
        }

        /// <summary>
        /// Refuses the change when the typed key already belongs to another row. For a fixed-key
        /// row only the value is written, so the key text box cannot rename it.
        /// </summary>
        private void TreeListChangeRecord()
        {
            TreeListNode tn = treeListRecords.FocusedNode;
            if (tn == null)
                return;

            TreeListNode tnCheked = treeListRecords.FindNodeByFieldValue(str_Key, textBoxKey.Text);
            if (tnCheked != tn && tnCheked != null)
            {
                MessageBox.Show(textBoxKey.Text + " field already exists", Parent.TopLevelControl.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (IsKeyValueStatic((string)tn.GetValue(treeListRecords.Columns[0])))
            {
                tn.SetValue(treeListRecords.Columns[1], textBoxField.Text);
            }
            else
            {
                tn.SetValue(treeListRecords.Columns[0], textBoxKey.Text);
                tn.SetValue(treeListRecords.Columns[1], textBoxField.Text);
            }
            
        }

        /// <summary>
        /// The pending edit is flushed to the previously focused node first, before the text boxes
        /// are overwritten with the new node's values; reversing these steps would lose what was
        /// typed.
        /// </summary>
        private void treeListRecords_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            ChangePreviouseNodeIfNeeded();
            
            if (treeListRecords.FocusedNode == null)
                return;

            string key = (string)treeListRecords.FocusedNode.GetValue(treeListRecords.Columns[0]);
            textBoxKey.Text = key;
            textBoxField.Text = (string)treeListRecords.FocusedNode.GetValue(treeListRecords.Columns[1]);

            if (IsKeyValueStatic(key))
            {
                btnDelete.Enabled = false;
                barButtonDelete.Enabled = false;
            }
            else
            {
                btnDelete.Enabled = true;
                barButtonDelete.Enabled = true;
            }

        }

        /// <summary>
        /// Applies typed text to the node that was focused while typing. If the typed key is that
        /// node's own key, only a changed value is written; if no node has the key, the node is
        /// renamed (unless fixed) and given the value. If the key belongs to a different node,
        /// nothing is written. The flag is cleared before any check, so a pending edit is handled
        /// at most once.
        /// </summary>
        private void ChangePreviouseNodeIfNeeded()
        {
            if (!_TextChanged)
                return;
            _TextChanged = false;
            if(_PreviousNode == null)
                return;

            TreeListNode tnCheked = treeListRecords.FindNodeByFieldValue(str_Key, textBoxKey.Text);
            if (tnCheked == _PreviousNode && _PreviousNode != null)
            {
                if ((string)_PreviousNode.GetValue(trLstClmnField) != textBoxField.Text)
                {
                    tnCheked.SetValue(treeListRecords.Columns[1], textBoxField.Text);
                }
            }
            else if(tnCheked == null)
            {
                if (IsKeyValueStatic((string)_PreviousNode.GetValue(treeListRecords.Columns[0])))
                {
                    _PreviousNode.SetValue(treeListRecords.Columns[1], textBoxField.Text);
                }
                else
                {
                    _PreviousNode.SetValue(treeListRecords.Columns[0], textBoxKey.Text);
                    _PreviousNode.SetValue(treeListRecords.Columns[1], textBoxField.Text);
                }
            }

        }

        private void btnDelete_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            DeleteRecord();
        }

        /// <summary>
        /// Fixed-key rows are skipped without a prompt; other rows are removed from the tree only
        /// after the user answers Yes.
        /// </summary>
        private void DeleteRecord()
        {
            if (treeListRecords.FocusedNode == null)
                return;

            if (IsKeyValueStatic((string)treeListRecords.FocusedNode.GetValue(treeListRecords.Columns[0])))
                return;
           if(MessageBox.Show("Are you sure you want to delete this record?",
                Parent.TopLevelControl.Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Asterisk) == DialogResult.Yes)
               treeListRecords.DeleteNode(treeListRecords.FocusedNode);
        }

        private void treeListRecords_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
                return;
            DeleteRecord();
        }

        /// <summary>
        /// Copies to the clipboard the text Strings.Format builds from a provider name: each fixed
        /// key has its own provider, and any other key goes through SPGetUserInfo with the key as
        /// argument. The case labels work because the keys are constants.
        /// </summary>
        private void barButtonCopyStrProv_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            if (treeListRecords.FocusedNode == null)
                return;
            string keyValue = (string)treeListRecords.FocusedNode.GetValue(treeListRecords.Columns[0]);
            switch (keyValue)
            {
                case str_FirstName:
                    Clipboard.SetText(CodeRush.Strings.Format(UserInfoPlugIn.SPGetUserFirstName));
                    break;
                case str_MiddleName:
                    Clipboard.SetText(CodeRush.Strings.Format(UserInfoPlugIn.SPGetUserMiddleName));
                    break;
                case str_LastName:
                    Clipboard.SetText(CodeRush.Strings.Format(UserInfoPlugIn.SPGetUserLastName));
                    break;
                default:
                    Clipboard.SetText(CodeRush.Strings.Format(UserInfoPlugIn.SPGetUserInfo, keyValue));
                    break;
            }
        }

        #region

        private const string str_FirstName = "First Name";
        private const string str_LastName = "Last Name";
        private const string str_MiddleName = "Middle Name";
        private const string str_Key = "Key";


        /// <summary>
        /// Only read through _UserAttrList, which creates it on demand.
        /// </summary>
        UserAttrList _UsrAttr;

        /// <summary>
        /// Set by typing in either text box and cleared when the edit is applied.
        /// </summary>
        bool _TextChanged;
        /// <summary>
        /// Node that was focused when the user last typed; the target of the pending edit.
        /// </summary>
        TreeListNode _PreviousNode;
        #endregion

        #region inits
         /// <summary>
         /// Controls are created before loading, and the storage object is disposed once it has
         /// been read.
         /// </summary>
         public OptUserInfo()
        {
            InitializeComponent();
            using (DecoupledStorage storage = Storage)
                _UserAttrList.LoadFrom(storage);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList treeListRecords;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit textBoxKey;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit textBoxField;
        private System.Windows.Forms.Label lblField;
        private System.Windows.Forms.Label lblKey;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn trLstClmnKey;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn trLstClmnField;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager btnbarManager;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar btnBar;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnNew;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnChange;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnDelete;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonDelete;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonCopyStrProv;
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu treelistPopuMenu;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLoadRegEmail;


        /// <summary>
        /// Wires the events the rest of the page depends on: the tree's focus, key and mouse-up
        /// handlers, one shared KeyUp and Leave handler for both text boxes, and the page's commit,
        /// prepare and restore-defaults events. Columns are added key first, so Columns[0] is the
        /// Key column and Columns[1] the Field column elsewhere. The tree is not editable, so all
        /// edits go through the text boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeListRecords = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.trLstClmnKey = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.trLstClmnField = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.btnbarManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.btnBar = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnNew = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnChange = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnDelete = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barButtonDelete = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barButtonCopyStrProv = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLoadRegEmail = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.lblKey = new System.Windows.Forms.Label();
            this.lblField = new System.Windows.Forms.Label();
            this.textBoxField = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.textBoxKey = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.treelistPopuMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListRecords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnbarManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxField.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxKey.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treelistPopuMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // treeListRecords
            // 
            this.treeListRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListRecords.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.trLstClmnKey,
            this.trLstClmnField});
            this.treeListRecords.Location = new System.Drawing.Point(0, 75);
            this.treeListRecords.MenuManager = this.btnbarManager;
            this.treeListRecords.Name = "treeListRecords";
            this.treeListRecords.OptionsBehavior.Editable = false;
            this.treeListRecords.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeListRecords.OptionsView.ShowIndicator = false;
            this.treeListRecords.OptionsView.ShowRoot = false;
            this.treeListRecords.Size = new System.Drawing.Size(530, 405);
            this.treeListRecords.TabIndex = 2;
            this.treeListRecords.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.treeListRecords_FocusedNodeChanged);
            this.treeListRecords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeListRecords_KeyDown);
            this.treeListRecords.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeListRecords_MouseUp);
            // 
            // trLstClmnKey
            // 
            this.trLstClmnKey.Caption = "Key";
            this.trLstClmnKey.FieldName = "Key";
            this.trLstClmnKey.Name = "trLstClmnKey";
            this.trLstClmnKey.Visible = true;
            this.trLstClmnKey.VisibleIndex = 0;
            // 
            // trLstClmnField
            // 
            this.trLstClmnField.Caption = "Field";
            this.trLstClmnField.FieldName = "Field";
            this.trLstClmnField.Name = "trLstClmnField";
            this.trLstClmnField.Visible = true;
            this.trLstClmnField.VisibleIndex = 1;
            // 
            // btnbarManager
            // 
            this.btnbarManager.AllowMoveBarOnToolbar = false;
            this.btnbarManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.btnBar});
            this.btnbarManager.DockControls.Add(this.barDockControlTop);
            this.btnbarManager.DockControls.Add(this.barDockControlBottom);
            this.btnbarManager.DockControls.Add(this.barDockControlLeft);
            this.btnbarManager.DockControls.Add(this.barDockControlRight);
            this.btnbarManager.Form = this;
            this.btnbarManager.Images = this.Images16x16;
            this.btnbarManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnNew,
            this.btnChange,
            this.btnDelete,
            this.barButtonDelete,
            this.barButtonCopyStrProv,
            this.btnLoadRegEmail});
            this.btnbarManager.MaxItemId = 6;
            // 
            // btnBar
            // 
            this.btnBar.BarName = "btnBar";
            this.btnBar.DockCol = 0;
            this.btnBar.DockRow = 0;
            this.btnBar.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.btnBar.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnNew),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnChange),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnDelete)});
            this.btnBar.OptionsBar.AllowQuickCustomization = false;
            this.btnBar.OptionsBar.DrawDragBorder = false;
            this.btnBar.Text = "btnBar";
            // 
            // btnNew
            // 
            this.btnNew.Caption = "New Record";
            this.btnNew.Hint = "New Record";
            this.btnNew.Id = 0;
            this.btnNew.ImageIndex = 75;
            this.btnNew.Name = "btnNew";
            this.btnNew.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnNew_ItemClick);
            // 
            // btnChange
            // 
            this.btnChange.Caption = "Change";
            this.btnChange.Hint = "Change Record";
            this.btnChange.Id = 1;
            this.btnChange.ImageIndex = 328;
            this.btnChange.Name = "btnChange";
            this.btnChange.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnChange_ItemClick);
            // 
            // btnDelete
            // 
            this.btnDelete.Caption = "Delete Record";
            this.btnDelete.Hint = "Delete Record";
            this.btnDelete.Id = 2;
            this.btnDelete.ImageIndex = 244;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDelete_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(530, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 480);
            this.barDockControlBottom.Size = new System.Drawing.Size(530, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 456);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(530, 24);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 456);
            // 
            // barButtonDelete
            // 
            this.barButtonDelete.Caption = "Delete";
            this.barButtonDelete.Description = "will delete the item";
            this.barButtonDelete.Id = 3;
            this.barButtonDelete.ImageIndex = 2;
            this.barButtonDelete.Name = "barButtonDelete";
            this.barButtonDelete.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDelete_ItemClick);
            // 
            // barButtonCopyStrProv
            // 
            this.barButtonCopyStrProv.Caption = "Copy String Provider";
            this.barButtonCopyStrProv.Description = "Copy String Provider";
            this.barButtonCopyStrProv.Id = 4;
            this.barButtonCopyStrProv.ImageIndex = 3;
            this.barButtonCopyStrProv.Name = "barButtonCopyStrProv";
            this.barButtonCopyStrProv.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barButtonCopyStrProv_ItemClick);
            // 
            // btnLoadRegEmail
            // 
            this.btnLoadRegEmail.Caption = "Load Registration Email";
            this.btnLoadRegEmail.Id = 5;
            this.btnLoadRegEmail.Name = "btnLoadRegEmail";
            this.btnLoadRegEmail.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLoadRegEmail_ItemClick);
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblKey.Location = new System.Drawing.Point(3, 43);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(28, 13);
            this.lblKey.TabIndex = 6;
            this.lblKey.Text = "Key:";
            // 
            // lblField
            // 
            this.lblField.AutoSize = true;
            this.lblField.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblField.Location = new System.Drawing.Point(260, 43);
            this.lblField.Name = "lblField";
            this.lblField.Size = new System.Drawing.Size(61, 13);
            this.lblField.TabIndex = 7;
            this.lblField.Text = "Field value:";
            // 
            // textBoxField
            // 
            this.textBoxField.Location = new System.Drawing.Point(327, 40);
            this.textBoxField.Name = "textBoxField";
            this.textBoxField.Size = new System.Drawing.Size(200, 20);
            this.textBoxField.TabIndex = 1;
            this.textBoxField.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxKey_KeyUp);
            this.textBoxField.Leave += new System.EventHandler(this.textBoxKey_Leave);
            // 
            // textBoxKey
            // 
            this.textBoxKey.Location = new System.Drawing.Point(37, 40);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(203, 20);
            this.textBoxKey.TabIndex = 0;
            this.textBoxKey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxKey_KeyUp);
            this.textBoxKey.Leave += new System.EventHandler(this.textBoxKey_Leave);
            // 
            // treelistPopuMenu
            // 
            this.treelistPopuMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barButtonDelete),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barButtonCopyStrProv),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLoadRegEmail)});
            this.treelistPopuMenu.Manager = this.btnbarManager;
            this.treelistPopuMenu.Name = "treelistPopuMenu";
            // 
            // OptUserInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.textBoxField);
            this.Controls.Add(this.lblField);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.treeListRecords);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "OptUserInfo";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptUserAttributesStrProvider_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptUserAttributesStrProvider_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptUserAttributesStrProvider_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListRecords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnbarManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxField.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxKey.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treelistPopuMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

        #region Storage
        /// <summary>
        /// Each access fetches a storage object for this page's category and name; every use in
        /// this page wraps it in using so it is disposed.
        /// </summary>
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        #endregion

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        /// <summary>
        /// Combines the two names with a backslash, giving IDE\User Info.
        /// </summary>
        public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }

        public static void Show() { CodeRush.Command.Execute("Options", FullPath); }

        /// <summary>
        /// Shared by both text boxes: Up and Down move the tree focus, and any other key marks the
        /// text as changed.
        /// </summary>
        private void textBoxKey_KeyUp(object sender, KeyEventArgs e)
        {
            SetTextChanged(e.KeyCode);
            TreeListSetNewFocus(e.KeyCode);
        }

        /// <summary>
        /// Up and Down only move focus, so they do not record a pending edit.
        /// </summary>
        private void SetTextChanged(Keys keycode)
		{
            if (keycode == Keys.Down || keycode == Keys.Up)
                    return;
			_PreviousNode = treeListRecords.FocusedNode;
            _TextChanged = true;
		}		

		/// <summary>
		/// With no focused node the first visible node is focused. Otherwise the index moves by
		/// one: from index 2, Up gives 1; from 0, Up gives -1 and nothing happens, and moving past
		/// the last row finds no node and leaves focus as is.
		/// </summary>
		private void TreeListSetNewFocus(Keys keycode)
		{
            if (keycode != Keys.Down && keycode != Keys.Up)
                return;
            TreeListNode ti = treeListRecords.FocusedNode;
            if (ti == null)
            {
                ti = treeListRecords.GetNodeByVisibleIndex(0);
                if (ti == null)
                    return;
                treeListRecords.SetFocusedNode(ti);
                return;
            }
            int i = treeListRecords.GetNodeIndex(ti);
            if (keycode == Keys.Up)
                i--;
            else
                i++;
            if (i < 0)
                return;
            ti = treeListRecords.GetNodeByVisibleIndex(i);
			if (ti == null)
				return;                            
			treeListRecords.SetFocusedNode(ti);
		}

        private void textBoxKey_Leave(object sender, EventArgs e)
        {
            ChangePreviouseNodeIfNeeded();
        }
        
        /// <summary>
        /// A null email becomes an empty value. The row is added through the normal path, so an
        /// existing Email row is focused and reported instead of duplicated.
        /// </summary>
        private void btnLoadRegEmail_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
			string eMail = UserInfoPlugIn.GetRegistrationEmail();
			if (eMail == null)
				eMail = string.Empty;
            textBoxKey.Text = "Email";
			textBoxField.Text = eMail;
            AddNewRowToTheTreeList();
        }

        /// <summary>
        /// Only a right click on a node focuses it and opens the popup menu; the menu takes screen
        /// coordinates, so the point is converted from tree coordinates. A click on empty space
        /// does nothing.
        /// </summary>
        private void treeListRecords_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            TreeListNode tn = GetNodeAtPoint(new Point(e.X, e.Y));
            if (tn != null)
            {
                treeListRecords.SetFocusedNode(tn);
                treelistPopuMenu.ShowPopup(treeListRecords.PointToScreen(new Point(e.X, e.Y)));
            }
        }

        private TreeListNode GetNodeAtPoint(Point point)
        {
            return treeListRecords.CalcHitInfo(point).Node;
        }

    }
}
