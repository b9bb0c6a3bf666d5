// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the base of a
// grid's views, which a grid's view collection holds, and the intervals a column groups dates by.
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public class BaseView : Component {
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	public enum ColumnGroupInterval { Default, Value, Date, DateMonth, DateYear, DateRange, Alphabetical, DisplayText, Hour, Minute }
}
