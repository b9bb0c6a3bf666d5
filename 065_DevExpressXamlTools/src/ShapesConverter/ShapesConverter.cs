/*
 * Provides two WPF pen and geometry utilities. SimplePen captures a Pen's solid colour and stroke
 * settings as value fields and can rebuild a new Pen from them, optionally with another brush.
 * StreamGeoViaPathGeoMiniLang rebuilds any Geometry as a StreamGeometry. It expands the input into
 * a PathGeometry, copies its fill rule, then replays every figure and segment into a
 * StreamGeometryContext, one context call per segment type.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Markup;
namespace DevExpress.XamlTools.ShapesConverter {
	/// <summary>
	/// Value snapshot of a WPF Pen: colour, thickness, caps, join and miter limit, enums kept as ints so
	/// the struct has plain value fields.
	/// </summary>
	internal struct SimplePen
	{
		private readonly System.Windows.Media.Color BrushColor;
		private readonly double Thickness;
		private readonly int StartLineCap;
		private readonly int EndLineCap;
		private readonly int DashCap;
		private readonly int LineJoin;
		private readonly double MiterLimit;

		public SimplePen(Pen pen)
		{
			// Only a SolidColorBrush keeps its colour. Gradient, image or other brushes, and a
			// null brush, are recorded as fully transparent black, so that brush detail does not
			// survive a rebuild through GetPen().
			if (pen.Brush is SolidColorBrush)
			{
				BrushColor = ((SolidColorBrush)pen.Brush).Color;
			}
			else
			{
				BrushColor = Color.FromArgb(0, 0, 0, 0);
			}
			Thickness = pen.Thickness;
			StartLineCap = (int)pen.StartLineCap;
			EndLineCap = (int)pen.EndLineCap;
			DashCap = (int)pen.DashCap;
			LineJoin = (int)pen.LineJoin;
			MiterLimit = pen.MiterLimit;
		}

		public SimplePen(Color brushColor, double thickness, System.Windows.Media.PenLineCap startLineCap, System.Windows.Media.PenLineCap endLineCap,
			System.Windows.Media.PenLineCap dashCap, System.Windows.Media.PenLineJoin lineJoin, double miterLimit) {
			this.BrushColor = brushColor;
			this.Thickness = thickness;
			this.StartLineCap = (int)startLineCap;
			this.EndLineCap = (int)endLineCap;
			this.DashCap = (int)dashCap;
			this.LineJoin = (int)lineJoin;
			this.MiterLimit = miterLimit;
		}

		public Pen GetPen()
		{
			// Each call builds a new brush and pen, so the returned Pen is never shared between
			// callers.
			return GetPen(new SolidColorBrush(BrushColor));
		}
		/// <summary>
		/// The stored colour is ignored here; thickness, caps, join and miter limit are applied to
		/// the supplied brush.
		/// </summary>
		public Pen GetPen(Brush brush)
		{
			return new Pen(brush, Thickness)
									{
										StartLineCap = (System.Windows.Media.PenLineCap)StartLineCap,
										EndLineCap = (System.Windows.Media.PenLineCap)EndLineCap,
										DashCap = (System.Windows.Media.PenLineCap)DashCap,
										LineJoin = (System.Windows.Media.PenLineJoin)LineJoin,
										MiterLimit = MiterLimit
									};
		}
	}
	internal class StreamGeoViaPathGeoMiniLang
	{
		public static StreamGeometry CreateStreamGeometry(System.Windows.Media.Geometry g)
		{
			#region Geometryを評価
			// NULL?
			if (g == null)
			{
				// A null input gives an empty StreamGeometry rather than null, so callers can use
				// the result without a check.
				return new StreamGeometry();
			}

			// PathGeometryに変換
			System.Windows.Media.PathGeometry pg = System.Windows.Media.PathGeometry.CreateFromGeometry(g);
			if (pg == null)
			{
				throw new System.ApplicationException("Something is wrong: pg SHOULD NOT be null!");
			}

			// 取りあえずFillRuleだけ、ここでコピーしておく
			StreamGeometry sg = new StreamGeometry();
			// The fill rule has to be set on the StreamGeometry itself, because the figures
			// replayed below carry no fill rule of their own.
			sg.FillRule = pg.FillRule;

			// gがPathGeometryの場合には、Transformがそのまま残っているので、コピーしておく
			if (g is System.Windows.Media.PathGeometry)
			{
				sg.Transform = g.Transform;
			}
			#endregion

			// Disposing the context at the end of the using block closes it and commits the
			// figures into sg, which is why sg is returned only after the block.
			using (StreamGeometryContext sgc = sg.Open())
			{
				foreach (System.Windows.Media.PathFigure pf in pg.Figures)
				{
					// Each figure keeps its start point and its filled and closed flags, and its
					// segments are replayed in their original order so the path draws the same.
					sgc.BeginFigure(pf.StartPoint, pf.IsFilled, pf.IsClosed);
					foreach (System.Windows.Media.PathSegment ps in pf.Segments)
					{
						SegmentOneToOneMatch(sgc, ps);
					}
				}
			}
			return sg;
		}

		/// <summary>
		/// Maps a single PathSegment to the matching StreamGeometryContext call. It passes the
		/// segment's points plus IsStroked and IsSmoothJoin, so unstroked gaps and smooth joins
		/// carry over.
		/// </summary>
		private static void SegmentOneToOneMatch(StreamGeometryContext sgc, System.Windows.Media.PathSegment ps)
		{
			#region Each segments
			if (ps is System.Windows.Media.ArcSegment)
			{
				sgc.ArcTo(
					((System.Windows.Media.ArcSegment)ps).Point, ((System.Windows.Media.ArcSegment)ps).Size,
					((System.Windows.Media.ArcSegment)ps).RotationAngle, ((System.Windows.Media.ArcSegment)ps).IsLargeArc,
					((System.Windows.Media.ArcSegment)ps).SweepDirection, ((System.Windows.Media.ArcSegment)ps).IsStroked,
					((System.Windows.Media.ArcSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.BezierSegment)
			{
				sgc.BezierTo(
					((System.Windows.Media.BezierSegment)ps).Point1, ((System.Windows.Media.BezierSegment)ps).Point2, ((System.Windows.Media.BezierSegment)ps).Point3,
					((System.Windows.Media.BezierSegment)ps).IsStroked, ((System.Windows.Media.BezierSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.LineSegment)
			{
				sgc.LineTo(
					((System.Windows.Media.LineSegment)ps).Point,
					((System.Windows.Media.LineSegment)ps).IsStroked, ((System.Windows.Media.LineSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.PolyBezierSegment)
			{
				sgc.PolyBezierTo(
					((System.Windows.Media.PolyBezierSegment)ps).Points,
					((System.Windows.Media.PolyBezierSegment)ps).IsStroked, ((System.Windows.Media.PolyBezierSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.PolyLineSegment)
			{
				sgc.PolyLineTo(
					((System.Windows.Media.PolyLineSegment)ps).Points,
					((System.Windows.Media.PolyLineSegment)ps).IsStroked, ((System.Windows.Media.PolyLineSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.PolyQuadraticBezierSegment)
			{
				sgc.PolyQuadraticBezierTo(
					((System.Windows.Media.PolyQuadraticBezierSegment)ps).Points,
					((System.Windows.Media.PolyQuadraticBezierSegment)ps).IsStroked, ((System.Windows.Media.PolyQuadraticBezierSegment)ps).IsSmoothJoin);
			}
			else if (ps is System.Windows.Media.QuadraticBezierSegment)
			{
				sgc.QuadraticBezierTo(
					((System.Windows.Media.QuadraticBezierSegment)ps).Point1, ((System.Windows.Media.QuadraticBezierSegment)ps).Point2,
					((System.Windows.Media.QuadraticBezierSegment)ps).IsStroked, ((System.Windows.Media.QuadraticBezierSegment)ps).IsSmoothJoin);
			}
			else
			{
				// Any other segment type aborts the conversion with an exception. The using block
				// in CreateStreamGeometry still closes the context, but the partial geometry is
				// never returned.
				throw new System.ApplicationException("Unsupported Segment type!");
			}
			#endregion
		}
	}
}
