// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the checked list takes part in a
// designer's BeginInit/EndInit batch, as the suite's list box does: its items are drawn once the batch ends
// (019's Code Issues window batches its provider list so).
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	partial class CheckedListBoxControl : ISupportInitialize {
		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
}
