// Stand-in for the control suite's bar edit item (see Bars.cs): the browser-like behaviour
// setting. The stand-in's bars always show the item's editor in place, ready for typing, as a
// browser's address bar does, so the setting is kept and needs nothing more.
namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public partial class BarEditItem {
		public bool IEBehavior { get; set; }
	}
}
