using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
using Xunit;

namespace XtraVerticalGridTests {
	public class ScaleRectTests {
		// The cells share the width by weight, a cell keeps its least width, a fixed gap follows its cell,
		// and the last cell takes what is left up to the right edge.
		[Fact]
		public void ScaleRect_SharesTheWidthByWeight_WithLeastWidthsAndGaps() {
			RectScaler scaler = new RectScaler();
			scaler.Items.Add(new ParamCollection.ScaleParams { Width = 10, MinWidth = 20, FixedWidth = 10 });
			scaler.Items.Add(new ParamCollection.ScaleParams { Width = 80 });

			Rectangle[] cells = scaler.ScaleRect(new Rectangle(0, 5, 100, 16), ScaleMode.Truncate);

			Assert.Equal(new Rectangle(0, 5, 20, 16), cells[0]);
			Assert.Equal(new Rectangle(30, 5, 70, 16), cells[1]);
		}
	}
}
