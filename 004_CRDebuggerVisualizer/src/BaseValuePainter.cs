/*
 * Draws a value's box as one Bézier outline whose four corners can each be rounded, passing
 * background color, border color, opacity and thickness in a single DrawBezier call. ReloadColors
 * fills four property objects from the abstract getters for the current ExpressionTreeNodeState.
 * Subclasses then call RenderValueBorder, which reads those objects. Until the first reload the
 * colors are Color.Zero and the opacity and thickness are 0.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
	abstract class BaseValuePainter {
		public BaseValuePainter() { }
		private readonly ColorProperty _ValueBackgroundColorProperty = new ColorProperty(Color.Zero);
		private readonly ColorProperty _ValueBorderColorProperty = new ColorProperty(Color.Zero);
		private readonly DoubleProperty _ValueBorderOpacityProperty = new DoubleProperty(0);
		private readonly DoubleProperty _ValueBorderThicknessProperty = new DoubleProperty(0);

		public virtual void ReloadColors(IColorOptions options, ExpressionTreeNodeState state) {
			this.ValueBackgroundColor = this.GetValueBackgroundColor(options, state);
			this.ValueBorderColor = this.GetValueBorderColor(options, state);
			this.ValueBorderOpacity = this.GetValueBorderOpacity(options, state);
			this.ValueBorderThickness = this.GetValueBorderThickness(state);
		}

		/// <summary>
		/// Only the thickness has a default, and it takes no options, so a subclass that overrides
		/// it sees just the state.
		/// </summary>
		protected virtual double GetValueBorderThickness(ExpressionTreeNodeState state) { return 1d; }

		/// <summary>
		/// Each rounded corner is cut 2 units along both edges. With roundLeftTop, for example, the
		/// path starts at TopLeft plus (2, 0), and its last straight segment ends at TopLeft plus
		/// (0, 2) before curving back through TopLeft. For a square corner both points collapse
		/// onto the rectangle corner, so the neighbouring straight segments meet there and that
		/// curve group is left out. The list is one start point plus three points per segment: 16
		/// points with no rounding and 28 with all four corners rounded.
		/// </summary>
		protected void RenderValueBorder(IDrawingSurface context, Rect borderRect, bool roundLeftTop, bool roundRightTop, bool roundLeftBottom, bool roundRightBottom) {
			#region
			var sideTopLeft = roundLeftTop ? borderRect.TopLeft.Offset(2, 0) : borderRect.TopLeft;
			var cornerTopLeft = roundLeftTop ? borderRect.TopLeft.Offset(0, 2) : sideTopLeft;

			var sideTopRight = roundRightTop ? borderRect.TopRight.Offset(-2, 0) : borderRect.TopRight;
			var cornerTopRight = roundRightTop ? borderRect.TopRight.Offset(0, 2) : sideTopRight;

			var sideBottomLeft = roundLeftBottom ? borderRect.BottomLeft.Offset(0, -2) : borderRect.BottomLeft;
			var cornerBottomLeft = roundLeftBottom ? borderRect.BottomLeft.Offset(2, 0) : sideBottomLeft;

			var sideBottomRight = roundRightBottom ? borderRect.BottomRight.Offset(0, -2) : borderRect.BottomRight;
			var cornerBottomRight = roundRightBottom ? borderRect.BottomRight.Offset(-2, 0) : sideBottomRight;
			#endregion 
			var points = new List<Point>();

			// The path runs along the top from left to right, down the right side, along the
			// bottom from right to left, then up the left side, inserting each rounded corner
			// between the two edges it joins.
			points.AddRange(new[] { sideTopLeft, sideTopLeft, sideTopRight, sideTopRight, });
			if(roundRightTop) points.AddRange(new[] { borderRect.TopRight, cornerTopRight, cornerTopRight });
			points.AddRange(new[] { cornerTopRight, sideBottomRight, sideBottomRight });
			if(roundRightBottom) points.AddRange(new[] { sideBottomRight, borderRect.BottomRight, cornerBottomRight });
			points.AddRange(new[] { cornerBottomRight, cornerBottomLeft, cornerBottomLeft });
			if(roundLeftBottom) points.AddRange(new[] { borderRect.BottomLeft, sideBottomLeft, sideBottomLeft });
			points.AddRange(new[] { sideBottomLeft, cornerTopLeft, cornerTopLeft });
			if(roundLeftTop) points.AddRange(new[] { cornerTopLeft, borderRect.TopLeft, sideTopLeft });

			context.DrawBezier(this._ValueBackgroundColorProperty, this._ValueBorderColorProperty, this._ValueBorderOpacityProperty, this._ValueBorderThicknessProperty, points);
		}

		#region
		private Color ValueBackgroundColor { get { return this._ValueBackgroundColorProperty.Value; } set { this._ValueBackgroundColorProperty.Value = value; } }
		private Color ValueBorderColor { get { return this._ValueBorderColorProperty.Value; } set { this._ValueBorderColorProperty.Value = value; } }
		private double ValueBorderOpacity { get { return this._ValueBorderOpacityProperty.Value; } set { this._ValueBorderOpacityProperty.Value = value; } }
		private double ValueBorderThickness { get { return this._ValueBorderThicknessProperty.Value; } set { this._ValueBorderThicknessProperty.Value = value; } }
		protected abstract Color GetValueBorderColor(IColorOptions options, ExpressionTreeNodeState state);
		protected abstract double GetValueBorderOpacity(IColorOptions options, ExpressionTreeNodeState state);
		protected abstract Color GetValueBackgroundColor(IColorOptions options, ExpressionTreeNodeState state);

		public ColorProperty ValueBackgroundColorProperty { get { return this._ValueBackgroundColorProperty; } }
		public ColorProperty ValueBorderColorProperty { get { return this._ValueBorderColorProperty; } }
		public DoubleProperty ValueBorderOpacityProperty { get { return this._ValueBorderOpacityProperty; } }
		public DoubleProperty ValueBorderThicknessProperty { get { return this._ValueBorderThicknessProperty; } }
		#endregion
	}
}
