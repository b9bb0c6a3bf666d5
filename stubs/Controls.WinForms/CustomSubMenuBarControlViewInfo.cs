// Stand-in for the control suite's view info of a popup or sub menu control (not served by any
// registry): its links, one below the other.
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class CustomSubMenuBarControlViewInfo : CustomControlViewInfo {
		public CustomSubMenuBarControlViewInfo(CustomPopupBarControl control) : base(control) {
			foreach(BarLinkViewInfo info in Links)
				BarLinksViewInfo.Add(new SubMenuLinkInfo(info));
		}
		public List<SubMenuLinkInfo> BarLinksViewInfo { get; } = new List<SubMenuLinkInfo>();
	}
}
