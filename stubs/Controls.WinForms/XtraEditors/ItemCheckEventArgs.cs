// Stand-in for the control suite's item-check event of its checked list box (not served): raised after an item's
// check state changed, with the item's index and its new state.
using System;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls
{
	public class ItemCheckEventArgs : EventArgs
	{
		public ItemCheckEventArgs(int index, CheckState state)
		{
			Index = index;
			State = state;
		}
		public int Index { get; private set; }
		public CheckState State { get; private set; }
	}

	public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);
}
