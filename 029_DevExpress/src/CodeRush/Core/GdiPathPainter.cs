namespace DevExpress.CodeRush.Core
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Paints a filled shape (an arrow, a brush stroke) straight onto a GDI text view. Subclasses
	/// describe the shape as cubic Bezier points in design units from a start point (GetPoints,
	/// built with NewPoint and NewCharPoint); the scaling denominators set how many design units
	/// one line height (vertically) and the shape's horizontal extent take, so the shape follows
	/// the view's font size.
	/// </summary>
	public abstract class GdiPathPainter
	{
		protected Color _FillColor = Color.Empty;
		protected Color _OutlineColor = Color.Empty;
		protected float _HorizontalScale = 1f;
		protected float _HorizontalCharScale = 1f;
		protected float _VerticalScale = 1f;
		float[] _ScalingDenominators = new float[] { 1f, 1f };
		GraphicsPath _Path;
		TextView _TextView;

		/// <summary>
		/// Two values: design units per horizontal extent and per line height. Four values: units
		/// per horizontal extent, the width of a character unit in vertical units, units per line
		/// height, and the percentage of the line height the shape's height stands for.
		/// </summary>
		protected void SetScalingDenominators(params float[] denominators)
		{
			if (denominators == null || denominators.Length < 2)
				return;
			_ScalingDenominators = denominators;
			InvalidateCoordinates();
		}

		protected abstract PointF[] GetPoints(PointF startPt);

		/// <summary>
		/// Where the shape starts in the view.
		/// </summary>
		protected abstract PointF GetOrigin(TextView textView);

		/// <summary>
		/// The horizontal length the shape is scaled to; a line height unless the painter spans
		/// something.
		/// </summary>
		protected virtual float GetHorizontalExtent(TextView textView)
		{
			return textView.LineHeight;
		}

		/// <summary>
		/// Moves the point by the design offsets and returns where it moved to.
		/// </summary>
		protected PointF NewPoint(ref PointF point, float dx, float dy)
		{
			point.X += dx * _HorizontalScale;
			point.Y += dy * _VerticalScale;
			return point;
		}

		/// <summary>
		/// Like NewPoint, with the horizontal offset in character units, which don't stretch with
		/// the horizontal extent.
		/// </summary>
		protected PointF NewCharPoint(ref PointF point, float dx, float dy)
		{
			point.X += dx * _HorizontalCharScale;
			point.Y += dy * _VerticalScale;
			return point;
		}

		protected void CalculateScale(float horizontalExtent, float lineHeight)
		{
			float[] d = _ScalingDenominators;
			_HorizontalScale = horizontalExtent / d[0];
			if (d.Length >= 4)
			{
				_VerticalScale = lineHeight * d[3] / 100f / d[2];
				_HorizontalCharScale = _VerticalScale * d[1];
			}
			else
			{
				_VerticalScale = lineHeight / d[1];
				_HorizontalCharScale = _HorizontalScale;
			}
		}

		protected virtual void CalculateScale(TextView textView)
		{
			CalculateScale(GetHorizontalExtent(textView), textView.LineHeight);
		}

		/// <summary>
		/// Drops the calculated shape, so the next paint calculates it again.
		/// </summary>
		protected void InvalidateCoordinates()
		{
			if (_Path == null)
				return;
			_Path.Dispose();
			_Path = null;
		}

		protected GraphicsPath CreatePath(PointF startPt)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddBeziers(GetPoints(startPt));
			path.CloseAllFigures();
			return path;
		}

		protected void PaintPath(Graphics graphics, GraphicsPath path)
		{
			SmoothingMode mode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			try
			{
				if (_FillColor.A > 0)
					using (Brush brush = new SolidBrush(_FillColor))
						graphics.FillPath(brush, path);
				if (_OutlineColor.A > 0)
					using (Pen pen = new Pen(_OutlineColor))
						graphics.DrawPath(pen, path);
			}
			finally
			{
				graphics.SmoothingMode = mode;
			}
		}

		/// <summary>
		/// Paints the shape at its place in the text view; nothing without a view.
		/// </summary>
		public void Paint(Graphics graphics)
		{
			if (graphics == null || _TextView == null)
				return;
			if (_Path == null)
			{
				CalculateScale(_TextView);
				_Path = CreatePath(GetOrigin(_TextView));
			}
			PaintPath(graphics, _Path);
		}

		public TextView TextView
		{
			get { return _TextView; }
			set
			{
				_TextView = value;
				InvalidateCoordinates();
			}
		}
	}
}
