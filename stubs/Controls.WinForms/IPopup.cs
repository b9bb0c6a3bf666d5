// Stand-in for the control suite's popup interface (not served by any registry): what opens a
// sub menu; the sub menu closes with it.
namespace DevExpress.ZenmeRix.Controls.XtraBars.Controls {
	public interface IPopup {
		void ClosePopup();
	}
}
