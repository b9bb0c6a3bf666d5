/*
 * A collection owned by a TabbedGroup: AddTabPage forwards page creation to that owner, and the
 * indexer returns items typed as LayoutGroup.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraLayout;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel.Design.Serialization;
using DevExpress.ZenmeRix.Controls.XtraEditors;
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Utils {
	[ListBindable(BindableSupport.No), Editor("DevExpress.ZenmeRix.Controls.XtraLayout.Design.TabbedGroupCollectionEditor, DevExpress.ZenmeRix.Controls.XtraLayout.v6.3.Design", typeof(UITypeEditor))]
	public class TabbedGroupsCollection : BaseItemCollection {
		public new TabbedGroup Owner { get { return (TabbedGroup)ownerItem; } }
		public LayoutGroup AddTabPage() {
			return Owner.AddTabPage();
		}
		public LayoutGroup this[int index] {
			get {
				// The as cast gives null for an item that is not a LayoutGroup instead of
				// throwing; this indexer offers no setter.
				return base[index] as LayoutGroup;
			}
		}
	}
}
