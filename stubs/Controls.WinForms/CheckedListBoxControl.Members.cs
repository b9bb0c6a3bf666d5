// Stand-in for the control suite's checked list box (not served): its own item-check event (see Editors.cs).
// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the checked list takes part in a
// designer's BeginInit/EndInit batch, as the suite's list box does: its items are drawn once the batch ends
// (019's Code Issues window batches its provider list so).
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors
{
	public partial class CheckedListBoxControl : ISupportInitialize
	{
		/// <summary>Raised after an item's check state changed, with its index and new state.</summary>
		public new event ItemCheckEventHandler ItemCheck;

		void RaiseItemCheck(int index, System.Windows.Forms.CheckState state)
		{
			ItemCheckEventHandler handler = ItemCheck;
			if (handler != null)
				handler(this, new ItemCheckEventArgs(index, state));
		}

		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }
	}
}
