/*
 * Row-level contracts: a fixed position of none, top or bottom, a listener with changing and
 * changed callbacks, and a scaler that computes a cell's view width.
 */
using System.Windows.Forms;
using System.Resources;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	public enum FixedStyle {None, Top, Bottom};

	/// <summary>
	/// RowPropertiesChanging receives a RowPropertiesChangingArgs object, while
	/// RowPropertiesChanged receives only the change kind; callers can set IsBlocked.
	/// </summary>
	public interface IRowChangeListener {
		void RowPropertiesChanged(RowProperties prop, RowChangeTypeEnum changeType);
		void RowPropertiesChanging(RowProperties prop, RowPropertiesChangingArgs args);
		bool IsBlocked { get; set; }
		BaseRow Row { get; }
}
	public interface IRowViewScaler {
		int GetCellViewRectWidth(RowProperties props, int commonWidth, bool calcValue);
	}
}
