// Stand-in for the maker's Windows Forms control suite (see README, "Stand-ins"): the drop-down container takes part
// in a designer's BeginInit/EndInit batch, as the suite's panels do (019's Code Issues window batches its filter so).
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	partial class PopupControlContainer : ISupportInitialize {
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}
}
