/*
 * Draws a soft border around a code rectangle as three nested outlines in one color that fade
 * outward, plus a line along the bottom, and then sets a clip on the surface. GetBezierPath builds
 * the outline and is shared with BaseCodeBackgroundPainter, so the fill and the border use one
 * shape. ReloadColors must run first; until then the color is Color.Zero and every opacity is 0.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
	abstract class BaseCodeBorderPainter {
		public BaseCodeBorderPainter() { }
		private readonly ColorProperty _CodeBorderColorProperty = new ColorProperty(Color.Zero);
		private readonly DoubleProperty _CodeBorderOpacityProperty = new DoubleProperty(0);

		public void DrawCodeBorder(IDrawingSurface context, Rect innerRect) {
			// Offset 2 uses a ninth of the inside opacity and offset 1 uses a third, so an inside
			// opacity of 0.9 gives 0.1, 0.3 and 0.9 from the outside in.
			DrawCodeBorder(context, innerRect, this._CodeBorderColorProperty, this.CodeBorderOuterOpacity, 2);
			DrawCodeBorder(context, innerRect, this._CodeBorderColorProperty, this.CodeBorderMiddleOpacity, 1);
			DrawCodeBorder(context, innerRect, this._CodeBorderColorProperty, this._CodeBorderOpacityProperty, 0);
			this.DrawBottomLine(context, innerRect, this._CodeBorderColorProperty, this._CodeBorderOpacityProperty, 0);
			// Set after every stroke; it reaches 4 units past each side, starts half a unit above
			// the top and ends 3.5 units below the bottom.
			context.Clip(new Rect(innerRect.TopLeft.Offset(-4, -0.5), new Size(innerRect.Width + 8, innerRect.Height + 4)));
		}

		private void DrawCodeBorder(IDrawingSurface context, Rect rect, ColorProperty penColor, DoubleProperty penOpacity, int offset) {
			var points = GetBezierPath(rect, offset);
			context.DrawBezier(null, penColor, penOpacity, points);
		}

		/// <summary>
		/// Returns a start point plus groups of three points, 19 in all. Straight edges repeat
		/// their end points as controls, and only the two top corners use a corner point as a
		/// control, so only the top is rounded. Offset pushes the corners outward: at offset 0 the
		/// top-left corner point is TopLeft plus (-1.5, 0.5), and at offset 2 it is TopLeft plus
		/// (-3.5, -1.5).
		/// </summary>
		public static IEnumerable<Point> GetBezierPath(Rect rect, int offset) {
			var edgeOutset = 0.5;
			var edgeInset = -1.5;
			var controlInset = edgeOutset + 3;
			var controlOutset = edgeInset + 3;

			var left = rect.TopLeft.Offset(controlOutset, edgeOutset - offset);
			var topLeft = rect.TopLeft.Offset(edgeInset - offset, controlInset);
			var cornerTopLeft = rect.TopLeft.Offset(edgeInset - offset, edgeOutset - offset);
			var bottomLeft = rect.BottomLeft.Offset(edgeInset - offset, -(edgeOutset) + offset);

			var rightControl = 0.5;
			var rightInset = edgeOutset + 3;
			var rightOutset = rightControl - 3;
			var right = rect.TopRight.Offset(rightOutset, edgeOutset - offset);
			var topRight = rect.TopRight.Offset(rightControl + offset, rightInset);
			var cornerTopRight = rect.TopRight.Offset(rightControl + offset, edgeOutset - offset);
			var bottomRight = rect.BottomRight.Offset(rightControl + offset, -(edgeOutset) + offset);

			var points = new List<Point>();

			points.AddRange(new[] { left, left, right, right, });
			points.AddRange(new[] { cornerTopRight, topRight, topRight });
			points.AddRange(new[] { topRight, bottomRight, bottomRight });
			points.AddRange(new[] { bottomRight, bottomLeft, bottomLeft });
			points.AddRange(new[] { bottomLeft, topLeft, topLeft });
			points.AddRange(new[] { topLeft, cornerTopLeft, left });

			return points;
		}

		private void DrawBottomLine(IDrawingSurface context, Rect rect, ColorProperty penColor, DoubleProperty penOpacity, int offset) {
			// Spans x from 1.5 left of the bottom-left corner to 0.5 right of the bottom-right
			// corner, matching the offset-0 outline, a quarter unit above the bottom edge.
			var p0 = rect.BottomLeft.Offset(-1.5, offset - .25);
			var p1 = rect.BottomRight.Offset(.5, offset - .25);
			context.DrawLine(penColor, p0, p1, penOpacity);
		}

		public virtual void ReloadColors(IColorOptions options, ExpressionTreeNodeState state) {
			this.CodeBorderColor = this.GetCodeBorderColor(options, state);
			this.CodeBorderInsideOpacity = this.GetCodeBorderOpacity(options, state);
		}

		#region
		private Color CodeBorderColor { get { return this._CodeBorderColorProperty.Value; } set { this._CodeBorderColorProperty.Value = value; } }
		private double CodeBorderInsideOpacity { get { return this._CodeBorderOpacityProperty.Value; } set { this._CodeBorderOpacityProperty.Value = value; } }
		/// <summary>
		/// Both derived opacities are recomputed from the inside opacity on every read, so only
		/// that one value is stored.
		/// </summary>
		private double CodeBorderMiddleOpacity { get { return this.CodeBorderInsideOpacity / 3; } }
		private double CodeBorderOuterOpacity { get { return this.CodeBorderInsideOpacity / 9; } }
		protected abstract Color GetCodeBorderColor(IColorOptions options, ExpressionTreeNodeState state);
		protected abstract double GetCodeBorderOpacity(IColorOptions options, ExpressionTreeNodeState state);
		public ColorProperty CodeBorderColorProperty { get { return this._CodeBorderColorProperty; } }
		public DoubleProperty CodeBorderInsideOpacityProperty { get { return this._CodeBorderOpacityProperty; } }
		#endregion 
	}
}
