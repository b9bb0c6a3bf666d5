// Stand-in for the control suite's scroll bar base (not served by any registry): only the members
// the parts call, over the Windows Forms scroll bar that a stand-in control shows.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public class ScrollBarBase {
		readonly System.Windows.Forms.ScrollBar bar;
		public ScrollBarBase(System.Windows.Forms.ScrollBar bar) {
			this.bar = bar;
		}
		/// <summary>The position; a value past either end stops there.</summary>
		public int Value {
			get { return bar.Value; }
			set { bar.Value = System.Math.Max(bar.Minimum, System.Math.Min(bar.Maximum - bar.LargeChange + 1, value)); }
		}
		public int SmallChange { get { return bar.SmallChange; } }
	}
}
