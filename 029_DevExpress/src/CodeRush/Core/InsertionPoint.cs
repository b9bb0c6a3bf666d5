using System.ComponentModel;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Paints where code will be inserted: a notched arrow pointing right, followed by a line with
	/// short end ticks (up at its start, down at its end). In the editor the arrow stands left of
	/// the insertion column, centred on the top edge of the line, and the line runs along that
	/// edge for the given number of columns.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public partial class InsertionPoint {
		const int INT_ArrowWidth = 30;
		const int INT_ArrowHeight = 20;
		const int INT_ArrowInner = 10;
		const int INT_Margin = 5;
		const int INT_Border = 3;

		public InsertionPoint() {
			LineColor = Color.Red;
			ArrowLineColor = Color.Red;
			ArrowFillColor = Color.Red;
			LineOpacity = 200;
			ArrowFillOpacity = 30;
		}

		/// <summary>
		/// The bounds painted for an insertion at the line and offset of the view, with a line
		/// length columns long: the arrow's width and margin left of the point, less the ticks'
		/// width, and the arrow's height centred on the line's top edge.
		/// </summary>
		public Rectangle CalculateBounds(TextView view, int line, int offset, int length) {
			if (view == null)
				return Rectangle.Empty;
			Point point = view.GetPoint(line, offset);
			int left = point.X - (INT_ArrowWidth + INT_Margin) + INT_Border;
			int lineWidth = length * view.ColumnWidth;
			return new Rectangle(left, point.Y - INT_ArrowHeight / 2 - 1, point.X + lineWidth - left, INT_ArrowHeight + 2);
		}

		public void Paint(EditorPaintEventArgs ea, int line, int offset, int length) {
			if (ea == null || ea.Graphics == null)
				return;
			Paint(ea.Graphics, CalculateBounds(ea.TextView, line, offset, length));
		}

		/// <summary>Paints the arrow at the rectangle's left, centred on its height, and the line across the rest.</summary>
		public void Paint(Graphics graphics, Rectangle bounds) {
			if (graphics == null || bounds.IsEmpty)
				return;
			int middle = bounds.Top + bounds.Height / 2;
			int arrowTop = middle - INT_ArrowHeight / 2;
			Point[] arrow = new Point[] {
				new Point(bounds.Left, arrowTop),
				new Point(bounds.Left + INT_ArrowWidth, middle),
				new Point(bounds.Left, arrowTop + INT_ArrowHeight),
				new Point(bounds.Left + INT_ArrowInner, middle)
			};
			using (Brush fill = new SolidBrush(Color.FromArgb(ArrowFillOpacity, ArrowFillColor)))
				graphics.FillPolygon(fill, arrow);
			using (Pen outline = new Pen(Color.FromArgb(LineOpacity, ArrowLineColor)))
				graphics.DrawPolygon(outline, arrow);
			int lineStart = bounds.Left + INT_ArrowWidth + INT_Margin;
			int lineEnd = bounds.Right - 1;
			if (lineEnd < lineStart)
				return;
			using (Pen pen = new Pen(Color.FromArgb(LineOpacity, LineColor))) {
				graphics.DrawLine(pen, lineStart, middle, lineEnd, middle);
				graphics.DrawLine(pen, lineStart, middle - INT_Border, lineStart, middle);
				graphics.DrawLine(pen, lineEnd, middle + INT_Border, lineEnd, middle);
			}
		}

		public Color LineColor { get; set; }
		public Color ArrowLineColor { get; set; }
		public Color ArrowFillColor { get; set; }
		/// <summary>The alpha (0-255) of the line and the arrow's outline.</summary>
		public int LineOpacity { get; set; }
		/// <summary>The alpha (0-255) of the arrow's fill.</summary>
		public int ArrowFillOpacity { get; set; }
	}
}
