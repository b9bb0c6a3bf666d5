/*
 * A visitor that, for each layout item handed to it, sets the given layout control as owner and
 * links children to their container: a group's items get the group as parent, and a tabbed group's
 * pages get the tabbed group's own parent.
 */
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Helpers {
	using System.Collections;
	using DevExpress.ZenmeRix.Controls.XtraLayout.Utils;

	internal class ParentsAndOwnersSetter : BaseVisitor {
		ILayoutControl Owner;
		public ParentsAndOwnersSetter(ILayoutControl owner) {
			this.Owner = owner;
		}
		public override void Visit(BaseLayoutItem item) {
			LayoutGroup BaseItem = item as LayoutGroup;
			TabbedGroup TabbedItem = item as TabbedGroup;
			if(TabbedItem != null) {
				TabbedItem.Owner = Owner;
				if(TabbedItem.Parent == null) throw new LayoutControlInternalException("tabbed group has no parent");
				foreach(LayoutGroup group in TabbedItem.TabPages) {
					group.SetTabbedGroupParent(TabbedItem);
					// Tab pages share the tabbed group's parent rather than the tabbed group
					// itself, which is why a missing parent throws above.
					group.Parent = TabbedItem.Parent;
					group.Owner = Owner;
				}
			}
			if(BaseItem != null) {
				// A copy of Items is iterated, so the loop survives if setting Parent changes the
				// collection.
				foreach(BaseLayoutItem subItem in new ArrayList(BaseItem.Items)) {
					subItem.Parent = BaseItem;
					subItem.Owner = Owner;
				}
				BaseItem.Owner = Owner;
			}
		}
	}
}
