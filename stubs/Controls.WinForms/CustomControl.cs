// Stand-in for the control suite's control that shows the links of a bar or a menu (not served by
// any registry): a Windows Forms tool strip with one strip item per link.
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public class CustomControl : ToolStrip {
		/// <summary>Where the links stand in the control now.</summary>
		public virtual CustomControlViewInfo ViewInfo { get { return new CustomControlViewInfo(this); } }
	}
}
