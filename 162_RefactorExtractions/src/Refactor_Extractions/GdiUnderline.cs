using System.Drawing;
using DevExpress.CodeRush.Core;

namespace Refactor_Extractions
{
	/// <summary>
	/// A GDI underline stretched under a range (or, in the extract method hint, under a name): a
	/// thin band at the bottom of the line, as wide as the range.
	/// </summary>
	public class GdiUnderline : GdiRangeHighlighter
	{
		public GdiUnderline()
		{
			// Horizontal design units: the band is 100 wide; vertical: 20 per line.
			SetScalingDenominators(100f, 20f);
		}

		protected override PointF[] GetPoints(PointF startPt)
		{
			PointF pt = NewPoint(ref startPt, 0, 17);
			// Straight Bezier segments (each repeats its end points): left-top, right-top, right-bottom, left-bottom.
			PointF topLeft = pt;
			PointF topRight = NewPoint(ref pt, 100, 0);
			PointF bottomRight = NewPoint(ref pt, 0, 3);
			PointF bottomLeft = NewPoint(ref pt, -100, 0);
			return new PointF[] { topLeft, topLeft, topRight, topRight, topRight, bottomRight, bottomRight, bottomRight, bottomLeft, bottomLeft };
		}
	}
}
