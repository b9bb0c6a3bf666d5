/*
 * Builds and caches a closed arrowhead outline at _EndPoint. GdiMath2D derives a base point at
 * _Length and an indent at 0.7 × _Length from the end and control points, and rotating the base
 * about the end by -_AngleOut and +_AngleOut gives the left and right barbs. The path is built on
 * the first GraphicsPath read, which also sets the points that PaintControlPoints marks.
 */
namespace DevExpress.CodeRush.Core
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	// GdiArrowCap.cs

	public class GdiArrowCap
	{
		GraphicsPath _GraphicsPath;
		float _Length;
		float _AngleOut;

		PointF _EndPoint;
		PointF _ControlPoint;
		PointF _CapBase;
		PointF _CapIndent;
		PointF _LeftPoint;
		PointF _RightPoint;

		public GdiArrowCap(PointF endPoint, PointF controlPoint, float length, float angleOut)
		{
			_Length = length;
			_AngleOut = angleOut;
			_EndPoint = endPoint;
			_ControlPoint = controlPoint;
		}

		internal void PaintControlPoints(Graphics graphics)
		{
			int pointSize = 5;
			CodeRush.Graphics.PaintPlus(graphics, Pens.Red, pointSize, _LeftPoint);
			CodeRush.Graphics.PaintPlus(graphics, Pens.Green, pointSize, _RightPoint);
			CodeRush.Graphics.PaintPlus(graphics, Pens.Blue, pointSize, _EndPoint);
		}

		void CalculatePath()
		{
			_CapBase = GdiMath2D.MovePointTo(_EndPoint, _ControlPoint, _Length);
			_CapIndent = GdiMath2D.MovePointTo(_EndPoint, _ControlPoint, 0.7f * _Length);

			_LeftPoint = GdiMath2D.RotatePoint(_EndPoint, _CapBase, -_AngleOut);
			_RightPoint = GdiMath2D.RotatePoint(_EndPoint, _CapBase, _AngleOut);

			// AddBeziers takes 1 + 3n points: these 10 make three cubic segments whose control
			// points sit on their own ends, so they draw straight lines end→left→indent→right, and
			// CloseAllFigures adds right→end.
			PointF[] capPoints = new PointF[]
					{	_EndPoint, _EndPoint,
						_LeftPoint, _LeftPoint, _LeftPoint,
						_CapIndent, _CapIndent, _CapIndent,
						_RightPoint, _RightPoint
					};

			if (_GraphicsPath != null) _GraphicsPath.Dispose();

			_GraphicsPath = new GraphicsPath();
			_GraphicsPath.AddBeziers(capPoints);
			_GraphicsPath.CloseAllFigures();
		}

		public GraphicsPath GraphicsPath
		{
			get
			{
				if (_GraphicsPath == null)
					CalculatePath();
				return _GraphicsPath;
			}
		}
	}

	//
}
