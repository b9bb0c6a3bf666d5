/*
 * Renders a marker as a small filled triangle under the marked text, plus bracket lines at both
 * ends when the marker covers a selection. Fill and pen colors are registered properties; the pen
 * is the fill darkened by 70, and the FillColor setter keeps the two in step. GetTrianglePoints
 * places the apex and is shared with the bookmark adornment.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Core;

namespace DX_MarkerEngine
{
	public class CRMarkerAdornment : VisualObjectAdornment
	{
		public const string FillColorPropertyName = "FillColor";
		public const string PenColorPropertyName = "PenColor";

		protected const double halfBase = 3;
		protected const double height = 5;

		public ColorProperty FillColorProperty;
		public ColorProperty PenColorProperty;

		bool _HasSelection;
		public CRMarkerAdornment (string feature, IElementFrame binding, Color color, bool hasSelection, bool selectionCursorInStart)
			: base (feature, binding)
		{
			FillColorProperty = RegisterProperty (FillColorPropertyName, new ColorProperty (color)) as ColorProperty;
			PenColorProperty = RegisterProperty (PenColorPropertyName, new ColorProperty (GetPenColor (color))) as ColorProperty;
			_HasSelection = hasSelection;
			_SelectionCursorInStart = selectionCursorInStart;
		}

		bool _SelectionCursorInStart;

		public override void Render (IDrawingSurface context)
		{
			// frame
			ElementFrameGeometry geometry;
			Point[] points = GetTrianglePoints (context, out geometry);
			context.DrawPolygon (FillColorProperty, PenColorProperty, points);

			if (!_HasSelection)
				return;

			// selection
			double height = 5;
			// Positive width opens the bracket rightward at the start; negative width closes it
			// leftward at the end.
			CRSelectionMarker.RenderSelectionBracket (context, geometry.StartRect.TopLeft, FillColorProperty, height, geometry.StartRect.Height);
			CRSelectionMarker.RenderSelectionBracket (context, geometry.EndRect.TopLeft, FillColorProperty, -height, geometry.EndRect.Height);
		}

		protected Point[] GetTrianglePoints (IDrawingSurface context, out ElementFrameGeometry geometry)
		{
			geometry = this.CalculateGeometry ();
			geometry = geometry.ToLocation ();
			// The default apex sits at x 0, one text line below the top of the start rectangle;
			// with a selection it moves to the bottom-left of the start or end rectangle, chosen
			// by the cursor flag.
			Point point = new Point (0, geometry.StartRect.Top + TextView.Active.TextLineHeight);
			if (_HasSelection) {
				if (_SelectionCursorInStart)
					point = new Point (geometry.StartRect.Left, geometry.StartRect.Bottom);
				else
					point = new Point (geometry.EndRect.Left, geometry.EndRect.Bottom);
			}
			// Apex plus two base corners halfBase to each side and height below: apex (10, 20)
			// gives (7, 25) and (13, 25).
			Point[] points = new Point[3] {
                new Point (point.X, point.Y),
                new Point (point.X - halfBase, point.Y + height),
                new Point (point.X + halfBase, point.Y + height)
            };
			return points;
		}

		public static Color GetPenColor (Color fillColor)
		{
			return Color.AdjustBrightness (fillColor, -70);
		}
		public Color FillColor {
			get { return (Color)GetValue (FillColorPropertyName); }
			set { SetValue (FillColorPropertyName, value); SetValue (PenColorPropertyName, GetPenColor (value)); }
		}
	}
}
