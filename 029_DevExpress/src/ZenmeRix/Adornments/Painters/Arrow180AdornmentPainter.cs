/*
 * Gives a second arrow adornment shape the same structure as its sibling painters, with different
 * offset pairs handed to NewPoint inside GetPoints.
 */
namespace DevExpress.ZenmeRix.Adornments.Painters
{
	using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

	public class Arrow180AdornmentPainter : BaseArrowAdornmentPainter
	{
		public Arrow180AdornmentPainter(ViewElementFrameInfo viewInfo, DevExpress.CodeRush.StructuralParser.SourcePoint point)
			: base(viewInfo, point)
		{
		}

		protected override DevExpress.ZenmeRix.Platform.Drawing.Point[] GetPoints(DevExpress.ZenmeRix.Platform.Drawing.Point startPt)
		{
			// GetStartPoint takes startPt by ref, so the closing startPt entry holds whatever
			// value that call leaves in it, which may differ from the caller's argument.
			Point pt = GetStartPoint(ref startPt);
			Point[] points = new Point[]
			{
				/* Initial point on the shaft of the arrow. */
				pt,
				NewPoint(ref pt, 133, 23),
				NewPoint(ref pt, -60, 164),
				NewPoint(ref pt, -116, -9),
				pt,
				NewPoint(ref pt, 0, 50),
				pt,
				pt,
				NewPoint(ref pt, -59, -72),
				pt,
				pt,
				NewPoint(ref pt, 59, -72),
				pt,
				pt,
				NewPoint(ref pt, 0, 50),
				pt,
				NewPoint(ref pt, 98, 17),
				NewPoint(ref pt, 41, -112),
				/* Back to start. */
				startPt
			};

			return points;
		}
	}
}
