namespace DevExpress.CodeRush.Core
{
	// GdiArrow135.cs
	using System.Drawing;

	public class GdiArrow135 : GdiBaseArrow
	{
		protected override PointF[] GetPoints(PointF startPt)
		{
			PointF encodingPt = GetStartPoint(ref startPt);

			// NewPoint advances encodingPt by ref and the elements evaluate in order, so each bare
			// encodingPt repeats the point just made. The final startPt equals the first point.
			PointF[] points = new PointF[]
			{
				encodingPt, // Move
				NewPoint(ref encodingPt, 93, 4), // Line
				NewPoint(ref encodingPt, 51, 69), // Line
				NewPoint(ref encodingPt, 60, 75), //Line
				encodingPt, //Move
				NewPoint(ref encodingPt, 35, 29), //Line
				encodingPt, //Move
				encodingPt, //Move
				NewPoint(ref encodingPt, -86, 0), //Line
				encodingPt, //Move
				encodingPt, //Move
				NewPoint(ref encodingPt, -15, -85), //Line
				encodingPt, //Move
				encodingPt, //Move
				NewPoint(ref encodingPt, 33, 29), //Line
				encodingPt, //Move
				NewPoint(ref encodingPt, 51, -60), //Line
				NewPoint(ref encodingPt, -34, -50), //Line
				startPt
			};
			return points;
		}
	}

	//
}
