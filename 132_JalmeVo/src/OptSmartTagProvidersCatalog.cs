/*
 * Options page at "Editor\Smart Tags Catalog" that lists every registered smart tag provider with
 * two check columns. On PreparePage or an options change it loads one catalog item per provider
 * from storage and rebuilds the tree, storing each item in its node's Tag. Check edits are written
 * into that tagged item at once. CommitChanges reads the items back from the node tags and saves
 * each one to the commit storage. RestoreDefaults refills the tree from default items and leaves
 * storage untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Data;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace JalmeVo {
	[UserLevel(UserLevel.NewUser)]
	public partial class OptSmartTagProvidersCatalog : OptionsPage {
		#region Constants
		/// <summary>
		/// These must equal the designer Name values of the two check columns, because
		/// CellValueChanged compares e.Column.Name against them.
		/// </summary>
		private const string STR_ColContextMenuName = "colContextMenu";
		private const string STR_ColPopUpMenuName = "colPopUpMenu";
		#endregion

		#region Overrides
		protected override void Initialize() {
			base.Initialize();
		}
		#endregion

		#region Public Static Methods
		public static string GetCategory() { return "Editor"; }
		public static string GetPageName() { return "Smart Tags Catalog"; }
		#endregion

		#region Storage
		/// <summary>
		/// An empty or null result returns early and leaves the tree's current rows in place, so
		/// with zero providers nothing is cleared.
		/// </summary>
		private void Reload(DecoupledStorage storage) {
			List<SmartTagProviderCatalogItem> items = GetItems(storage);
			if (items == null || items.Count <= 0)
				return;
			UpdateTreeList(items);
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			this.Reload(ea.Storage);
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// Walks only top-level nodes and skips any node whose Tag is not a catalog item. It
		/// returns null only when the tree itself is null.
		/// </summary>
		private List<SmartTagProviderCatalogItem> GetItems(TreeList treeList) {
			if (treeList == null)
				return null;
			List<SmartTagProviderCatalogItem> lstItems = new List<SmartTagProviderCatalogItem>();
			foreach (TreeListNode node in treeList.Nodes) {
				var catalogItem = node.Tag as SmartTagProviderCatalogItem;
				if (catalogItem != null)
					lstItems.Add(catalogItem);
			}
			return lstItems;
		}
		private List<SmartTagProviderCatalogItem> GetItems(DecoupledStorage storage, bool getDefaults) {
			// A null storage forces defaults, so GetDefaultItems can pass null without Load ever
			// receiving it.
			if (storage == null)
				getDefaults = true;
			List<SmartTagProviderCatalogItem> items = new List<SmartTagProviderCatalogItem>();
			foreach (SmartTagProviderBase provider in CodeRush.SmartTags.Providers) {
				SmartTagProviderCatalogItem item = getDefaults ? SmartTagProviderCatalogItem.LoadDefault(provider) : SmartTagProviderCatalogItem.Load(provider, storage);
				items.Add(item);
			}
			return items;
		}
		private List<SmartTagProviderCatalogItem> GetItems(DecoupledStorage storage) {
			return GetItems(storage, false);
		}
		private List<SmartTagProviderCatalogItem> GetDefaultItems() {
			return GetItems(null, true);
		}
		/// <summary>
		/// Rebuilds from scratch. Images are keyed by item name, so IndexOfKey gives -1 for an item
		/// without an image, and two items with the same name share the first image stored under
		/// that key.
		/// </summary>
		private void UpdateTreeList(List<SmartTagProviderCatalogItem> providerItems) {
			this.tlstProvidersList.Nodes.Clear();
			this.imgsProviderImages.Images.Clear();
			this.tlstProvidersList.StateImageList = this.imgsProviderImages;
			try {
				// The try/finally ensures EndUnboundLoad runs even if appending a node throws.
				this.tlstProvidersList.BeginUnboundLoad();
				foreach (SmartTagProviderCatalogItem item in providerItems) {
					if (item.Image != null) {
						this.imgsProviderImages.Images.Add(item.Name, item.Image);
					}
					// The value order matches the column order Name, ShowInContextMenu,
					// ShowInPopUp. A parent of -1 appends the node at root level.
					TreeListNode node = (TreeListNode)this.tlstProvidersList.AppendNode(new object[] { item.Name, item.ShowInContextMenu, item.ShowInPopUp }, -1);
					node.StateImageIndex = this.imgsProviderImages.Images.IndexOfKey(item.Name);
					node.Tag = item;
				}
				this.colName.SortOrder = SortOrder.Ascending;
			}
			finally {
				this.tlstProvidersList.EndUnboundLoad();
			}
		}
		#endregion

		#region Event Handlers
		private void OptSmartTagProvidersCatalog_PreparePage(System.Object sender, OptionsPageStorageEventArgs ea) {
			this.Reload(ea.Storage);
		}
		private void OptSmartTagProvidersCatalog_CommitChanges(System.Object sender, CommitChangesEventArgs ea) {
			// The items are the same objects CellValueChanged has been editing, so they already
			// carry the user's check states.
			List<SmartTagProviderCatalogItem> items = GetItems(this.tlstProvidersList);
			if (items == null || items.Count <= 0)
				return;
			foreach (var item in items) {
				item.Save(ea.Storage);
			}
		}
		private void tlstProvidersList_CellValueChanged(object sender, CellValueChangedEventArgs e) {
			TreeListNode node = e.Node;
			if (node == null)
				return;
			SmartTagProviderCatalogItem item = node.Tag as SmartTagProviderCatalogItem;
			if (item == null)
				return;
			// The Name column has editing disabled, so edits come from the two Boolean check
			// columns and the cast to bool matches their unbound type.
			bool cellValue = ((bool)e.Value);
			if (e.Column.Name == STR_ColContextMenuName)
				item.ShowInContextMenu = cellValue;
			if (e.Column.Name == STR_ColPopUpMenuName)
				item.ShowInPopUp = cellValue;
		}
		private void OptSmartTagProvidersCatalog_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			// Only the tree is reset here. Storage receives the default values when the page next
			// commits.
			List<SmartTagProviderCatalogItem> lstItems = GetDefaultItems();
			this.UpdateTreeList(lstItems);
		}
		#endregion

		public OptSmartTagProvidersCatalog() : base() {
			InitializeComponent();
		}

		#region Storage
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(OptSmartTagProvidersCatalog.GetCategory(), OptSmartTagProvidersCatalog.GetPageName()); }
		}
		#endregion
		#region IOptionsPage Members

		public override string Category {
			get { return OptSmartTagProvidersCatalog.GetCategory(); }
		}
		public override string PageName {
			get { return OptSmartTagProvidersCatalog.GetPageName(); }
		}
		#endregion
		#region Static Methods
		/// <summary>
		/// Yields "Editor\Smart Tags Catalog", the path Show passes to the Options command to open
		/// this page.
		/// </summary>
		public static string FullPath {
			get { return GetCategory() + @"\" + GetPageName(); }
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", OptSmartTagProvidersCatalog.FullPath);
		}
		#endregion
	}
}
