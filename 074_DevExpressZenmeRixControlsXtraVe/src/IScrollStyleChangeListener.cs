/*
 * Callback contract through which a VGridScrollStylesController is passed to listeners when scroll
 * styles change.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	public interface IScrollStyleChangeListener {
		void OnScrollStyleChanged(VGridScrollStylesController styleController);
	}
}
