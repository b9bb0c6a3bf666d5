// Stand-in for the control suite's control that shows a bar (not served by any registry): the tool
// strip of a bar that is no main menu, which the bar keeps in its non-public field barControl.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public class CustomBarControl : CustomControl {
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public partial class Bar {
		/// <summary>The control the bar shows as, once its manager has put it in place (read by callers through reflection).</summary>
		Controls.CustomBarControl barControl;
	}
}
