namespace DevExpress.CodeRush.Core
{
	// GdiArrow180.cs
	using System.Drawing;

	public class GdiArrow180 : GdiBaseArrow
	{
		protected override PointF[] GetPoints(PointF startPt)
		{
			PointF encodingPt = GetStartPoint(ref startPt);

			// Order matters: each NewPoint moves encodingPt by ref, and each bare encodingPt
			// repeats the latest point. GetStartPoint left startPt equal to the first entry.
			PointF[] points = new PointF[]
			{
				encodingPt, // Move
				NewPoint(ref encodingPt, 133, 23), // Line
				NewPoint(ref encodingPt, -60, 164), // Line
				NewPoint(ref encodingPt, -116, -9), // Line
				encodingPt, // Move
				NewPoint(ref encodingPt, 0, 50), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, -59, -72), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, 59, -72), // Line
				encodingPt, // Move
				encodingPt, // Move
				NewPoint(ref encodingPt, 0, 50), // Line
				encodingPt, // Move
				NewPoint(ref encodingPt, 98, 17), // Line
				NewPoint(ref encodingPt, 41, -112), // Line
				startPt
			};
			return points;
		}
	}

	//
}
