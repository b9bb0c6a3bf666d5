using System.Drawing;

namespace DevExpress.CodeRush.Core {
	/// <summary>A hint window for a description: its text wraps to lines no wider than MaxWidth.</summary>
	public partial class DescriptionHint : HintWindow {
		int _MaxWidth = int.MaxValue;

		public int MaxWidth {
			get { return _MaxWidth; }
			set { _MaxWidth = value; }
		}
		protected override Size CalculateSize() {
			using (Graphics g = CreateGraphics()) {
				Size size = g.MeasureString(Hint, Font, _MaxWidth).ToSize();
				size.Height += 2 * Border + 1;
				size.Width += 2 * Border + 1;
				return size;
			}
		}
	}
}
