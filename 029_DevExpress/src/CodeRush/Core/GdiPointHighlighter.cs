namespace DevExpress.CodeRush.Core
{
	using System.Drawing;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// A GDI shape painted at one point of the text view (an arrow), sized by the line height.
	/// </summary>
	public abstract class GdiPointHighlighter : GdiPathPainter
	{
		SourcePoint _Point;

		protected override PointF GetOrigin(TextView textView)
		{
			Point point = textView.GetPoint(_Point);
			return new PointF(point.X, point.Y);
		}

		public SourcePoint Point
		{
			get { return _Point; }
			set
			{
				_Point = value;
				InvalidateCoordinates();
			}
		}
	}
}
