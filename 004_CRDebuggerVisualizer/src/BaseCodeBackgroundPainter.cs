/*
 * Fills the code area's background with the same outline BaseCodeBorderPainter builds at offset 0,
 * so the fill lines up with the innermost border stroke. Subclasses choose a color and opacity for
 * each ExpressionTreeNodeState. ReloadColors stores them in two property objects, and
 * DrawCodeBackground hands those objects to the drawing surface.
 */
using CR_DebuggerVisualizer.Options;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer {
	abstract class BaseCodeBackgroundPainter {
		public BaseCodeBackgroundPainter() { }
		/// <summary>
		/// Starts at Color.Zero and opacity 0 until ReloadColors runs; the same objects are exposed
		/// by the public properties below.
		/// </summary>
		private readonly ColorProperty _CodeBackgroundColorProperty = new ColorProperty(Color.Zero);
		private readonly DoubleProperty _CodeBackgroundOpacityProperty = new DoubleProperty(0);

		public void DrawCodeBackground(IDrawingSurface context, Rect rect) {
			var points = BaseCodeBorderPainter.GetBezierPath(rect, 0);
			// The property objects go in the leading arguments with null after them, the reverse
			// of the border painter's DrawBezier call.
			context.DrawBezier(this._CodeBackgroundColorProperty, _CodeBackgroundOpacityProperty, null, points);
		}

		public virtual void ReloadColors(IColorOptions options, ExpressionTreeNodeState state) {
			this.CodeBackgroundColor = this.GetCodeBackgroundColor(options, state);
			this.CodeBackgroundOpacity = this.GetCodeBackgroundOpacity(options, state);
		}

		private Color CodeBackgroundColor { get { return this._CodeBackgroundColorProperty.Value; } set { this._CodeBackgroundColorProperty.Value = value; } }
		private double CodeBackgroundOpacity { get { return this._CodeBackgroundOpacityProperty.Value; } set { this._CodeBackgroundOpacityProperty.Value = value; } }
		protected abstract Color GetCodeBackgroundColor(IColorOptions options, ExpressionTreeNodeState state);
		protected abstract double GetCodeBackgroundOpacity(IColorOptions options, ExpressionTreeNodeState state);


		public ColorProperty CodeBackgroundColorProperty { get { return this._CodeBackgroundColorProperty; } }
		public DoubleProperty CodeBackgroundOpacityProperty { get { return this._CodeBackgroundOpacityProperty; } }
	}
}
