/*
 * Overrides GetPoints to return the outline of a third arrow adornment, built from a start point
 * and a series of NewPoint offsets.
 */
namespace DevExpress.ZenmeRix.Adornments.Painters
{
	using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

	public class Arrow90AdornmentPainter : BaseArrowAdornmentPainter
	{
		public Arrow90AdornmentPainter(ViewElementFrameInfo viewInfo, DevExpress.CodeRush.StructuralParser.SourcePoint point)
			: base(viewInfo, point)
		{
		}

		protected override DevExpress.ZenmeRix.Platform.Drawing.Point[] GetPoints(DevExpress.ZenmeRix.Platform.Drawing.Point startPt)
		{
			Point pt = GetStartPoint(ref startPt);
			// The array has nineteen entries in the same slot layout as the sibling arrow
			// painters, so changing an offset pair reshapes the arrow without altering the count
			// or where the duplicated pt entries fall.
			Point[] points = new Point[]
			{
				/* Initial point on the shaft of the arrow. */
				pt,
				NewPoint(ref pt, 81, 3),
				NewPoint(ref pt, 39, 17),
				NewPoint(ref pt, 7, 66),
				pt,
				NewPoint(ref pt, 44, 0),
				pt,
				pt,
				NewPoint(ref pt, -66, 55),
				pt,
				pt,
				NewPoint(ref pt, -66, -55),
				pt,
				pt,
				NewPoint(ref pt, 44, 0),
				pt,
				NewPoint(ref pt, 0, -47),
				NewPoint(ref pt, -13, -31),
				/* Back to start. */
				startPt
			};

			return points;
		}
	}
}
