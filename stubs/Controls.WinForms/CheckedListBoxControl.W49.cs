// Stand-in for the control suite's checked list box (not served): its own item-check event (see Editors.cs).
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors
{
	public partial class CheckedListBoxControl
	{
		/// <summary>Raised after an item's check state changed, with its index and new state.</summary>
		public new event ItemCheckEventHandler ItemCheck;

		void RaiseItemCheck(int index, System.Windows.Forms.CheckState state)
		{
			ItemCheckEventHandler handler = ItemCheck;
			if (handler != null)
				handler(this, new ItemCheckEventArgs(index, state));
		}
	}
}
