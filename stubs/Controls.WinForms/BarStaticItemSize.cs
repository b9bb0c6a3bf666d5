// Stand-in for the control suite's sizing of a static bar item (not served by any registry).
namespace DevExpress.ZenmeRix.Controls.XtraBars {
	/// <summary>How a static item is sized: as set, to its content, or to fill the bar's free room.</summary>
	public enum BarStaticItemSize {
		None,
		Content,
		Spring
	}
}
