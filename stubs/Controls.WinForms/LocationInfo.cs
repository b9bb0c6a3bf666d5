// Stand-in for the control suite's popup location (not served by any registry).
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	/// <summary>Where a popup is asked to show (Location), where it showed (ShowPoint) and its size.</summary>
	public class LocationInfo {
		public LocationInfo(Point location) {
			Location = location;
			ShowPoint = location;
		}
		public Point Location { get; private set; }
		public Point ShowPoint { get; set; }
		public Size WindowSize { get; set; }
	}
}
