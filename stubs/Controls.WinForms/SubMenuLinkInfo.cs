// Stand-in for the control suite's view info of a sub menu's link (not served by any registry).
namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class SubMenuLinkInfo {
		public SubMenuLinkInfo(BarLinkViewInfo linkInfo) {
			LinkInfo = linkInfo;
		}
		public BarLinkViewInfo LinkInfo { get; private set; }
	}
}
