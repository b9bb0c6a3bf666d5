namespace DevExpress.CodeRush.Core
{
	// GdiArrow90.cs
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DevExpress.CodeRush.StructuralParser;

	public class GdiArrow90 : GdiBaseArrow
	{
		protected override PointF[] GetPoints(PointF startPt)
		{
			PointF encodingPt = GetStartPoint(ref startPt);

			// Entries evaluate in order. NewPoint shifts encodingPt by ref, so each bare
			// encodingPt copies the point before it, and the closing startPt matches the first
			// point.
			PointF[] points = new PointF[]
			{
				encodingPt, // Move
				NewPoint(ref encodingPt, 81, 3), // Line
				NewPoint(ref encodingPt, 39, 17), // Line
				NewPoint(ref encodingPt, 7, 66), // Line
				encodingPt, // Move
				NewPoint(ref encodingPt, 44, 0), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, -66, 55), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, -66, -55), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, 44, 0), // Line
				encodingPt, // Move
				NewPoint(ref encodingPt, 0, -47), // Line
				NewPoint(ref encodingPt, -13, -31), // Line
				startPt
			};
			return points;
		}
  }

	//
}
