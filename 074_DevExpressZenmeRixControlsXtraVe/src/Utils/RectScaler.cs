/*
 * Splits a rectangle horizontally into consecutive cells, one per Items entry, with widths
 * proportional to each entry's Width. Each cell is followed by a gap of its FixedWidth, and the
 * summed FixedWidth is subtracted before scaling. Items must be filled before ScaleRect; with none
 * it returns null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class RectScaler {
		ParamCollection items;
		public RectScaler() {
			this.items = new ParamCollection();
		}
		public ParamCollection Items { get { return items; } }
		protected ParamCollection.ScaleParams SummaryParam {
			get {
				ParamCollection.ScaleParams result = new ParamCollection.ScaleParams();
				foreach(ParamCollection.ScaleParams item in Items) {
					result.Width += item.Width;
					result.MinWidth += item.MinWidth;
					result.FixedWidth += item.FixedWidth;
				}
				return result;
			}
		}
		public Rectangle[] ScaleRect(Rectangle Rect) { return ScaleRect(Rect, ScaleMode.Truncate); }
		public Rectangle[] ScaleRect(Rectangle Rect, ScaleMode mode) {
			if(Items.Count == 0) return null;
			Rectangle[] result = new Rectangle[Items.Count];
			ParamCollection.ScaleParams rect = SummaryParam;
			int summaryWidth = Rect.Width - rect.FixedWidth;
			// Example: Rect width 110, fixed total 10, and widths 20 and 30 give factor 100/50 =
			// 2, so cells of 40 and 60. A zero total Width makes the factor infinite or NaN, and
			// Convert.ToInt32 then throws.
			double paramHeightMultFactor = (double)summaryWidth / (double)rect.Width;
			double nonScaleWidthError = 0.0;
			int widthToScale = Rect.Left;
			for(int i = 0; i < Items.Count; i++) {
				double paramWidth = paramHeightMultFactor * items[i].Width;
				Rectangle newRect = new Rectangle(widthToScale, Rect.Top, Convert.ToInt32(paramWidth), Rect.Height);
				nonScaleWidthError += (newRect.Width - paramWidth);
				if(newRect.Width < Items[i].MinWidth) newRect.Width = Items[i].MinWidth;
				// In Truncate mode the last cell takes whatever remains up to Rect.Right,
				// absorbing rounding.
				if(i == Items.Count - 1) {
					if(mode == ScaleMode.Truncate)
						newRect.Width = Rect.Right - widthToScale;
					else {
						if(newRect.Right < Rect.Right)
							newRect.Width += Rect.Right - newRect.Right;
						else if(newRect.Right == Rect.Right + nonScaleWidthError)
							newRect.Width -= Convert.ToInt32(nonScaleWidthError);
					}
				}
				result[i] = newRect;
				// Once a Truncate cell passes the right edge, later cells keep zero size and are
				// placed at that edge.
				if(newRect.Right > Rect.Right && mode == ScaleMode.Truncate) {
					for(int ind = i + 1; ind < Items.Count; ind++) result[ind].Location = new Point(newRect.Right, newRect.Top);
					break;
				}
				widthToScale = widthToScale + newRect.Width + Items[i].FixedWidth;
			}
			return result;
		}
	}
}
