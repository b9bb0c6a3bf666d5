/*
 * Defines item collections bound to an owning layout item, plus event arguments that carry one
 * item. LayoutGroupItemCollection forwards each Add call to its owning group, so the group itself
 * creates the new item. ReadOnlyItemCollection hides AddRange and RemoveAt from designers and
 * IntelliSense.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraLayout;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel.Design.Serialization;
using DevExpress.ZenmeRix.Controls.XtraEditors;
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Utils {
	[ListBindable(BindableSupport.No), Editor("DevExpress.ZenmeRix.Controls.XtraLayout.Design.GroupCollectionEditor, DevExpress.ZenmeRix.Controls.XtraLayout.v6.3.Design", typeof(UITypeEditor))]
	public class LayoutGroupItemCollection : BaseItemCollection {
		/// <summary>
		/// The cast throws InvalidCastException if the owner is not a LayoutGroup.
		/// </summary>
		public new LayoutGroup Owner { get { return (LayoutGroup)ownerItem; } }
		public LayoutGroup AddGroup() {
			return Owner.AddGroup();
		}
		public LayoutItem AddItem() {
			return Owner.AddItem();
		}
		public TabbedGroup AddTabbedGroup() {
			return Owner.AddTabbedGroup();
		}
	}
	public class ReadOnlyItemCollection : BaseItemCollection {
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override void AddRange(BaseLayoutItem[] items) { base.AddRange(items); }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		new public void RemoveAt(int index) {
			base.RemoveAt(index);
		}
	}
	public class LayoutItemEventArgs : EventArgs {
		BaseLayoutItem item;
		public LayoutItemEventArgs(BaseLayoutItem item) {
			this.item = item;
		}
		public BaseLayoutItem Item { get { return item; } }
	}
}
