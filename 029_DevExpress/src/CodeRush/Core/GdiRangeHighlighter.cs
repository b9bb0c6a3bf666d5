namespace DevExpress.CodeRush.Core
{
	using System.Drawing;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// A GDI shape stretched over a range of one line (a brush stroke, an underline): its
	/// horizontal design units span the range's width.
	/// </summary>
	public abstract class GdiRangeHighlighter : GdiPathPainter
	{
		SourceRange _Range;

		protected override PointF GetOrigin(TextView textView)
		{
			Point start = textView.GetPoint(_Range.Start);
			return new PointF(start.X, start.Y);
		}

		protected override float GetHorizontalExtent(TextView textView)
		{
			return textView.GetPoint(_Range.End).X - textView.GetPoint(_Range.Start).X;
		}

		/// <summary>
		/// Paints the shape over the rectangle (its width is the range's width) in the given color,
		/// with no text view: the line height gives the vertical scale.
		/// </summary>
		public void Paint(Graphics graphics, Rectangle rect, int lineHeight, Color color)
		{
			if (graphics == null || rect.Width <= 0 || lineHeight <= 0)
				return;
			Color fillColor = _FillColor;
			_FillColor = color;
			try
			{
				CalculateScale(rect.Width, lineHeight);
				using (var path = CreatePath(new PointF(rect.X, rect.Y)))
					PaintPath(graphics, path);
			}
			finally
			{
				_FillColor = fillColor;
				InvalidateCoordinates();
			}
		}

		public SourceRange Range
		{
			get { return _Range; }
			set
			{
				_Range = value;
				InvalidateCoordinates();
			}
		}
	}
}
