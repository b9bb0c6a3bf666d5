namespace CR_DuplicateCodeUI {
	public class PopupMenuConsolidateCheck : AsyncPopupMenuLoader {
		public PopupMenuConsolidateCheck(System.ComponentModel.ISynchronizeInvoke s, object o, DevExpress.ZenmeRix.Controls.XtraBars.BarManager m, DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem i) : base(s, m, i) {}
		public void CheckConsolidationAvailability(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode n, object o) {}
	}
}
