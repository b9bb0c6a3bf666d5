/*
 * Range highlighter drawn as a closed 13-point outline that starts at NewCharPoint(7, 22) from the
 * range start and ends at startPt as that first call left it.
 */
namespace DevExpress.CodeRush.Core
{
	using System.Drawing;
	using DevExpress.CodeRush.StructuralParser;

	// GdiBrushStrokeHighlighter.cs

	public class GdiBrushStrokeHighlighter : GdiRangeHighlighter
	{
		public GdiBrushStrokeHighlighter()
		{
			_FillColor = Color.FromArgb(64,5,255,123);
			// The top run of NewPoint x steps, 121 + 123 + 104, totals 348, this first
			// denominator, and the bottom run totals -348.
			SetScalingDenominators(348f,0.39655f,2100f/40f,100f);
		}

		protected override PointF[] GetPoints(PointF startPt)
		{
			PointF encodingPt = NewCharPoint(ref startPt, 7, 22);

			PointF[] points = new PointF[]
			{
				encodingPt, // Total = 348, 81.25
				NewPoint(ref encodingPt, 121, -18),
				NewPoint(ref encodingPt, 123, 0),
				NewPoint(ref encodingPt, 104, 18),
				NewCharPoint(ref encodingPt, 31, 5),
				NewCharPoint(ref encodingPt, -6, 64),
				NewCharPoint(ref encodingPt, -24, -4),
				NewPoint(ref encodingPt, -105, -15),
				NewPoint(ref encodingPt, -110, 0),
				NewPoint(ref encodingPt, -133, 14),
				NewCharPoint(ref encodingPt, -24, 3),
				NewCharPoint(ref encodingPt, 0, -63),
				startPt
			};
			return points;
		}
	}

	//
}
