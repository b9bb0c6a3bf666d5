// Stand-in for the control suite's check box (see Editors.cs): setting its state as a page
// loads its values, without telling CheckedChanged or CheckStateChanged.
using System;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public partial class CheckEdit {
		public void SetCheckState(CheckState state) {
			EventHandler checkedChanged = CheckedChanged;
			EventHandler checkStateChanged = CheckStateChanged;
			CheckedChanged = null;
			CheckStateChanged = null;
			try {
				SetEditValue(Properties.GetValueByState(state));
			}
			finally {
				CheckedChanged = checkedChanged;
				CheckStateChanged = checkStateChanged;
			}
		}
	}
}
