/*
 * Draws a filled, bordered arrow by handing its start point, side length, angle, colours and
 * opacities to an ArrowShape. Draw builds a new shape on every call. GetBounds goes through the
 * Arrow property, which builds one shape on first use and returns that same shape afterwards.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes;
using Color = System.Drawing.Color;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class DrawArrowAction: DrawingAction {
		private PointProperty _StartPoint;
		private DoubleProperty _SideLength;
		private DevExpress.ZenmeRix.Platform.Drawing.Color _FillColor;
		private DevExpress.ZenmeRix.Platform.Drawing.Color _BorderColor;
		private double _FillColorOpacity = 0.5;
		private double _BorderColorOpacity = 0.5;
		private double _Angle;
		private ArrowShape _Arrow;

		public DrawArrowAction(
			DevExpress.ZenmeRix.Platform.Drawing.Color fillColor, DevExpress.ZenmeRix.Platform.Drawing.Color borderColor,
			double fillColorOpacity, double borderColorOpacity,
			PointProperty startPoint, 
			DoubleProperty sideLength, double angle) {
				_FillColor = fillColor;
				_BorderColor = borderColor;
				_StartPoint = startPoint;
				_SideLength = sideLength;
				_FillColorOpacity = fillColorOpacity;
				_BorderColorOpacity = borderColorOpacity;
				_Angle = angle;
		}
		public override Rect GetBounds(Size size) {
			return Arrow.GetBounds();
		}
		private Rect GetArrowRect(double offsetX, double offsetY, double wh) {
			return new Rect(_StartPoint.X - offsetX, _StartPoint.Y - offsetY, wh, wh);
		}
		public override void Draw(Graphics g) {
			GetArrow().Draw(g);
		}
		/// <summary>
		/// Converts both platform colours to System.Drawing colours on each call, then passes every
		/// stored setting to the ArrowShape constructor.
		/// </summary>
		ArrowShape GetArrow() {
			Color fillColor = this._FillColor.ConvertTo<Color>();
			Color borderColor = this._BorderColor.ConvertTo<Color>();
			return new ArrowShape(_StartPoint, _SideLength, _Angle, fillColor, borderColor, _FillColorOpacity, _BorderColorOpacity);
		}
		/// <summary>
		/// This lazily created shape is used only for bounds. Once built, it is kept for the
		/// action's lifetime, so every later GetBounds call reads the first shape built.
		/// </summary>
		ArrowShape Arrow {
			get {
				if(_Arrow == null) {
					_Arrow = GetArrow();
				}
				return _Arrow;
			}
		}
	}
}
