// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the tab control takes part in a
// designer's BeginInit/EndInit batch, as the suite's panels do (004's exception window batches its tabs so).
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraTab {
	partial class XtraTabControl : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
}
