/*
 * Base options page that lists providers in a tree list with a clickable state image on each row,
 * and leaves fetching, describing and saving the providers to subclasses. When the page is
 * prepared, the subclass's list is loaded into nodes, and each node carries its ProvidersListItem
 * in Tag. Clicking a state image or pressing space flips that item's Enabled flag in place. On
 * commit, the tagged items are read back from the nodes, passed to SetProvidersList and then saved
 * through SaveProvidersListOptrions. Static members build the page's storage and path from the
 * fixed category and page name.
 */
namespace DevExpress.CodeRush.Core
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Common;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

    [UserLevel(UserLevel.NewUser)]
    public abstract class OptProviderCatalogBase : OptionsPage
    {
        private IContainer components;
        private TreeListColumn colName;
        private TreeListColumn colDescription;
        protected Label lblDescription;
        protected DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlstProvidersList;

        /// <summary>
        /// Share of the list width given to the name column, as a whole percentage; the description
        /// column takes the rest.
        /// </summary>
        protected abstract int NameColumnWidthPercent { get; }
        protected abstract List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage);
        protected abstract string GetPageDescription();
        protected abstract void SetProvidersList(List<ProvidersListItem> providers);
        protected abstract void SaveProvidersListOptrions(DecoupledStorage storage);
        protected abstract string GetProviderDescription(string providerName);

        protected override void Initialize()
        {
            base.Initialize();
        }

        public OptProviderCatalogBase()
            : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public static string GetCategory()
        {
            return "Core";
        }

        public static string GetPageName()
        {
            return "Catalog";
        }

        /// <summary>
        /// Collects the items tagged on top-level nodes, in node order, and skips nodes whose Tag
        /// is not a ProvidersListItem. Toggling edits these same objects, so the result reflects
        /// the clicks made since the page was prepared.
        /// </summary>
        List<ProvidersListItem> GetProvidersFromTreeList()
        {
            List<ProvidersListItem> providers = new List<ProvidersListItem>();

            for (int i = 0; i < tlstProvidersList.Nodes.Count; i++)
            {
                ProvidersListItem item = tlstProvidersList.Nodes[i].Tag as ProvidersListItem;
                if (item != null)
                {
                    providers.Add(item);
                }
            }

            return providers;
        }

        /// <summary>
        /// Maps Enabled to a state image index in Images16x16: 165 when enabled, 167 when disabled.
        /// </summary>
        int GetStateImageIndex(ProvidersListItem item)
        {
            if (!item.Enabled)
            {
                return 167;
            }
            return 165;
        }

        void ChangeStateImage(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node)
        {
            if (node == null)
            {
                return;
            }

            ProvidersListItem item = node.Tag as ProvidersListItem;
            if (item == null)
            {
                return;
            }

            // Flips the flag on the tagged object itself, so the commit handler later reads the
            // new value from the node.
            item.Enabled = !item.Enabled;
            node.Tag = item;

            // Refreshes the image so the row shows the new state at once.
            node.StateImageIndex = GetStateImageIndex(item);

            node.Selected = true;
        }

        void OptProviderCatalogBase_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // Fetched before the try block, so a failure here leaves the existing nodes untouched.
            List<ProvidersListItem> providers = GetPrividersHash(ea.Storage);

            try
            {
                tlstProvidersList.Nodes.Clear();

                // Appends are batched between BeginUnboundLoad and the EndUnboundLoad in finally,
                // which still runs if a description lookup throws.
                tlstProvidersList.BeginUnboundLoad();

                foreach (ProvidersListItem item in providers)
                {
                    var node = tlstProvidersList.AppendNode(new object[] { item.DisplayName, GetProviderDescription(item.ProviderName) }, -1);

                    node.StateImageIndex = GetStateImageIndex(item);
                    node.Tag = item;
                }

                // The division by 100.0f keeps the fraction; with an integer 100, any percent
                // below 100 would give a width of zero. For example, a width of 530 at 40 percent
                // gives the name column (int)212.0 = 212 and the description column 318.
                colName.Width = (int)(tlstProvidersList.Width * (NameColumnWidthPercent / 100.0f));
                colDescription.Width = tlstProvidersList.Width - colName.Width;
                colName.SortOrder = System.Windows.Forms.SortOrder.Ascending;
                lblDescription.Text = GetPageDescription();
            }
            finally
            {
                tlstProvidersList.EndUnboundLoad();
            }
        }

        void OptProviderCatalogBase_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
        }

        void OptProviderCatalogBase_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // The items are handed to the subclass before it is asked to write to storage.
            List<ProvidersListItem> providers = GetProvidersFromTreeList();

            SetProvidersList(providers);

            SaveProvidersListOptrions(ea.Storage);
        }

        private void tlstProvidersList_StateImageClick(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            ChangeStateImage(e.Node);
        }

        private void tlstProvidersList_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                // Space toggles the focused row; ChangeStateImage returns early when no node is
                // focused.
                ChangeStateImage(tlstProvidersList.FocusedNode);
            }
        }

        private void InitializeComponent()
        {
            this.lblDescription = new System.Windows.Forms.Label();
            this.tlstProvidersList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colDescription = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlstProvidersList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDescription.Location = new System.Drawing.Point(0, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(530, 43);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "label1";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tlstProvidersList
            // 
            this.tlstProvidersList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colName,
            this.colDescription});
            this.tlstProvidersList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlstProvidersList.Location = new System.Drawing.Point(0, 43);
            this.tlstProvidersList.Name = "tlstProvidersList";
            this.tlstProvidersList.OptionsBehavior.Editable = false;
            this.tlstProvidersList.OptionsBehavior.ImmediateEditor = false;
            this.tlstProvidersList.OptionsBehavior.KeepSelectedOnClick = false;
            this.tlstProvidersList.OptionsBehavior.MoveOnEdit = false;
            this.tlstProvidersList.OptionsMenu.EnableColumnMenu = false;
            this.tlstProvidersList.OptionsMenu.EnableFooterMenu = false;
            this.tlstProvidersList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlstProvidersList.OptionsView.ShowButtons = false;
            this.tlstProvidersList.OptionsView.ShowFocusedFrame = false;
            this.tlstProvidersList.OptionsView.ShowHorzLines = false;
            this.tlstProvidersList.OptionsView.ShowIndicator = false;
            this.tlstProvidersList.OptionsView.ShowVertLines = false;
            this.tlstProvidersList.Size = new System.Drawing.Size(530, 437);
            this.tlstProvidersList.StateImageList = this.Images16x16;
            this.tlstProvidersList.TabIndex = 1;
            this.tlstProvidersList.StateImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.tlstProvidersList_StateImageClick);
            this.tlstProvidersList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tlstProvidersList_KeyPress);
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.MinWidth = 33;
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            // 
            // colDescription
            // 
            this.colDescription.Caption = "Description";
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 1;
            // 
            // OptProviderCatalogBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.tlstProvidersList);
            this.Controls.Add(this.lblDescription);
            this.Name = "OptProviderCatalogBase";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptProviderCatalogBase_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptProviderCatalogBase_PreparePage);
            this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptProviderCatalogBase_CancelChanges);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlstProvidersList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        public static DecoupledStorage Storage
        {
            // Static, so callers can reach this page's storage by the Core/Catalog pair without an
            // instance of the page.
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

        public static string FullPath
        {
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        public static void Show()
        {
            // Runs the Options command with the path Core\Catalog as its parameter.
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
