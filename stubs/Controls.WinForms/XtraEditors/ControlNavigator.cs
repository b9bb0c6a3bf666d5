// Stand-in for the control suite's record navigator (no registry serves the suite), on the Windows
// Forms binding navigator: the buttons that move through a grid's records.
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public class ControlNavigator : BindingNavigator {
		public ControlNavigator() : base(true) { }
	}
}
