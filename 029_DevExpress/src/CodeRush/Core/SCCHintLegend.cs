/*
 * Draws a small legend hint with three rows, one each for checked, unchecked and disabled items.
 * Layout stacks the rows top to bottom, using each row's border as a gap, then widens every row to
 * the widest and sizes the surface to fit. RenderBackground then paints a white box with a thin
 * border behind them.
 */
using System.Drawing;
namespace DevExpress.CodeRush.Core {
	public class SCCHintLegend : HintSurface {
		protected SCCHintRow _CheckedItemRow;
		protected SCCHintRow _UnCheckedItemRow;
		protected SCCHintRow _DisabledItemRow;
		Color _BorderColor = Color.FromArgb(233, 232, 215);
		public SCCHintLegend() {
			InitializeRows();
		}
		/// <summary>
		/// Virtual so a subclass can build other rows; the order of the Add calls sets the
		/// top-to-bottom order in the legend.
		/// </summary>
		protected virtual void InitializeRows() {
			_CheckedItemRow = new SCCHintRow(SCCHintRowKind.Checked);
			_UnCheckedItemRow = new SCCHintRow(SCCHintRowKind.UnChecked);
			_DisabledItemRow = new SCCHintRow(SCCHintRowKind.Disabled);
			Add(_CheckedItemRow);
			Add(_UnCheckedItemRow);
			Add(_DisabledItemRow);
		}
		int GetMaxRowWidth() {
			int maxRowWidth = 0;
			for(int count = 0; count < ObjectCount; count++) {
				HintObject obj = Objects[count];
				if(obj.Width > maxRowWidth) maxRowWidth = obj.Width;
			}
			return maxRowWidth;
		}
		void SetRowWidths(int width) {
			for(int count = 0; count < ObjectCount; count++)
				Objects[count].Width = width;
		}
		/// <summary>
		/// Reads each object's current Height and Width, so any sizing has to happen before this
		/// runs. Rows with heights 16 and border 3 land at Y 0, 19 and 38.
		/// </summary>
		void LayoutRows() {
			Point p = new Point(0, 0);
			int maxRowWidth;
			for(int count = 0; count < ObjectCount; count++) {
				HintObject obj = Objects[count];
				obj.Location = p;
				p.Offset(0, obj.Height);
				if(obj is SCCHintRow) p.Offset(0, (obj as SCCHintRow).Border);
			}
			maxRowWidth = GetMaxRowWidth();
			SetRowWidths(maxRowWidth);
		}
		public override void Layout(Graphics g) {
			base.Layout(g);
			LayoutRows();
			Rectangle bounds = GetMaxBounds();
			bounds.Height ++;
			Bounds = bounds;
		}
		protected override void RenderBackground(Graphics g) {
			base.RenderBackground(g);
			Rectangle rect = new Rectangle(0, 0, Width-2, Height-2);
			g.FillRectangle(Brushes.White, rect);
			Pen pen = new Pen(_BorderColor);
			g.DrawRectangle(pen, rect);
			pen.Dispose();
		}
	}
}
