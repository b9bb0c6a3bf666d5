// Stand-in for the control suite's split panel's MinSize (DevExpress.ZenmeRix.Controls.XtraEditors): the
// split container control's panels are Windows Forms splitter panels, whose least size their container keeps.
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>The least width (or height) of a panel of a split container control, kept by the container.</summary>
	public static class SplitGroupPanelMinSize {
		extension(SplitterPanel panel) {
			public int MinSize {
				get {
					SplitContainer container = (SplitContainer)panel.Parent;
					return panel == container.Panel1 ? container.Panel1MinSize : container.Panel2MinSize;
				}
				set {
					SplitContainer container = (SplitContainer)panel.Parent;
					if (panel == container.Panel1)
						container.Panel1MinSize = value;
					else
						container.Panel2MinSize = value;
				}
			}
		}
	}
}
