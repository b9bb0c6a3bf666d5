/*
 * Builds the vertex array for one arrow adornment shape by overriding GetPoints, while
 * construction passes straight through to BaseArrowAdornmentPainter.
 */
namespace DevExpress.ZenmeRix.Adornments.Painters
{
	using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

	public class Arrow135AdornmentPainter : BaseArrowAdornmentPainter
	{
		public Arrow135AdornmentPainter(ViewElementFrameInfo viewInfo, DevExpress.CodeRush.StructuralParser.SourcePoint point)
			: base(viewInfo, point)
		{
		}

		protected override DevExpress.ZenmeRix.Platform.Drawing.Point[] GetPoints(DevExpress.ZenmeRix.Platform.Drawing.Point startPt)
		{
			Point pt = GetStartPoint(ref startPt);
			// Initializer entries are evaluated in order, so each bare pt takes the value that the
			// preceding NewPoint call left in it through ref, and a doubled pt repeats that vertex
			// back to back.
			Point[] points = new Point[]
			{
				/* Initial point on the shaft of the arrow. */
				pt,
				NewPoint(ref pt, 93, 4),
				NewPoint(ref pt, 51, 69),
				NewPoint(ref pt, 60, 75),
				pt,
				NewPoint(ref pt, 35, 29),
				pt,
				pt,
				NewPoint(ref pt, -86, 0),
				pt,
				pt,
				NewPoint(ref pt, -15, -85),
				pt,
				pt,
				NewPoint(ref pt, 33, 29),
				pt,
				NewPoint(ref pt, 51, -60),
				NewPoint(ref pt, -34, -50),
				/* Back to start. */
				startPt
			};

			return points;
		}
	}
}
