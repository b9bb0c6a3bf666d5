// Stand-in for the control suite's mouse-wheel helper (DevExpress.ZenmeRix.Controls.Utils): only the
// members the parts call.
namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// The suite-wide mouse-wheel setting: when on, the wheel scrolls the control under the pointer
	/// rather than the focused one. A dialog turns it off while it is open and restores it after.
	/// </summary>
	public static class MouseWheelHelper {
		static bool _SmartMouseWheelProcessing = true;
		public static bool SmartMouseWheelProcessing {
			get { return _SmartMouseWheelProcessing; }
			set { _SmartMouseWheelProcessing = value; }
		}
	}
}
