/*
 * Draws a selection as two brackets, an opening one at the start rectangle and a closing one at
 * the end rectangle, in the given color at reduced opacity. RenderSelectionBracket is public and
 * static so CRMarkerAdornment draws the same brackets around a marked selection. Each bracket is a
 * vertical line as tall as the text rectangle, with horizontal ticks at its top and bottom.
 */
using System;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine {
	public class CRSelectionMarker : VisualObjectAdornment {
		Color _OutlineColor;
		public CRSelectionMarker (string feature, IElementFrame binding, Color color)
			: base (feature, binding)
		{
			// Alpha 128 of 255 makes the outline about half transparent.
			_OutlineColor = Color.FromArgb (128, color);
		}
		void DrawRect (IDrawingSurface context, Color color, Rect rect)
		{
			ColorProperty colorProperty = new ColorProperty (color);
			context.DrawLine (colorProperty, rect.TopLeft, rect.TopRight);
			context.DrawLine (colorProperty, rect.TopRight, rect.BottomRight);
			context.DrawLine (colorProperty, rect.BottomRight, rect.BottomLeft);
			context.DrawLine (colorProperty, rect.BottomLeft, rect.TopLeft);
		}
		void RenderSelection (IDrawingSurface context)
		{
			if (context == null)
				return;
			ElementFrameGeometry geometry = this.CalculateGeometry ();
			// translate to local coordinates
			geometry = geometry.ToLocation ();
			Color color = _OutlineColor;
			double height = 5;
			RenderSelectionBracket (context, geometry.StartRect.TopLeft, color, height, geometry.StartRect.Height);
			RenderSelectionBracket (context, geometry.EndRect.TopLeft, color, -height, geometry.EndRect.Height);
		}
		public static void RenderSelectionBracket (IDrawingSurface context, Point topPoint, Color lineColor, double width, double height)
		{
			// Wraps the color in a ColorProperty for the overload that does the drawing.
			RenderSelectionBracket (context, topPoint, new ColorProperty (lineColor), width, height);
		}
		public static void RenderSelectionBracket (IDrawingSurface context, Point topPoint, ColorProperty lineColor, double width, double height)
		{
			// The vertical line drops by height from topPoint; both ticks start on it and extend
			// by width, so width 5 at x 10 reaches x 15 and width -5 reaches x 5.
			double x2 = topPoint.X;
			double y2 = topPoint.Y + height;
			Point bottomPoint = new Point(x2, y2);
			// left
			RenderLine (context, lineColor, topPoint.X, topPoint.Y, bottomPoint.X, bottomPoint.Y);
			// top
			RenderSelectionBracketHorizontalLine (context, lineColor, x2, topPoint.Y, width);
			// bottom
			RenderSelectionBracketHorizontalLine (context, lineColor, x2, y2, width);
		}
		static void RenderLine (IDrawingSurface context, ColorProperty color, double x1, double y1, double x2, double y2)
		{
			context.DrawLine (color, new Point (x1, y1), new Point (x2, y2));
		}
		static void RenderSelectionBracketHorizontalLine (IDrawingSurface context, ColorProperty color, double x, double y, double width)
		{
			int sign = Math.Sign (width);
			RenderLine (context, color, x, y, x + width, y);
		}
		public override void Render (IDrawingSurface context)
		{
			RenderSelection (context);
		}
	}
}
