/*
 * Paints a smart-tag button, a rectangle holding three equal circles in a row, either with GDI+ on
 * a Graphics or through a ZenmeRix IDrawingSurface. Every size derives from a single circle
 * diameter. The public GetBestSize overloads turn a diameter into a tag size. The drawing methods
 * work the other way, taking the diameter from the target rectangle as the smaller of height/2.2
 * and width/5. Spacing and border width are fixed fractions of that diameter, so the layout scales
 * with the rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


using DevExpress.CodeRush.Core;

namespace JalmeVo
{
	internal sealed class SmartTagPainting
	{
		#region Consts
		/// <summary>
		/// Spacing and border are fractions of the circle diameter: with diameter 5, each gap is 2
		/// and the border 1.
		/// </summary>
		private const int INT_CircleCount = 3;
		private const float FLT_Spacer = 0.4f;
		private const float FLT_BorderSize = 0.2f;
		private const float FLT_DefaultCircleDiameter = 5.0f;
		#endregion
		#region Constructor
		/// <summary>
		/// The type has only static members, and the private constructor keeps it from being
		/// instantiated.
		/// </summary>
		private SmartTagPainting() {}
		#endregion

		#region Helpers
		/// <summary>
		/// Fixed diameter of 5 used by the parameterless GetBestSize, independent of any size.
		/// </summary>
		public static float CircleDiameter()
		{
			return FLT_DefaultCircleDiameter;
		}
		/// <summary>
		/// Takes the largest diameter that fits both ways: for a 24 by 11 size, 11/2.2 = 5 and 24/5
		/// = 4.8, so 4.8 is returned.
		/// </summary>
		private static float CircleDiameter(SizeF tagSize)
		{
			float H = (float)tagSize.Height / 2.2f;
			float W = (float)tagSize.Width / 5.0f;
			return Math.Min(H, W);
		}
		/// <summary>
		/// Unwraps Width.Value and Height.Value into a SizeF and reuses the float formula, widening
		/// the result to double.
		/// </summary>
		private static double CircleDiameter(DevExpress.ZenmeRix.Platform.Drawing.Size tagSize)
		{
			return CircleDiameter(new SizeF((float)tagSize.Width.Value, (float)tagSize.Height.Value));
		}
		private static float GetHorizontalSpace(float circleDiameter)
		{
			return circleDiameter * FLT_Spacer * 4.0f;
		}
		/// <summary>
		/// Truncates to whole pixels and shrinks width and height by 1, since
		/// Graphics.DrawRectangle covers width+1 by height+1 pixels; the outline then ends inside
		/// rect.
		/// </summary>
		private static Rectangle GetBorderRect(RectangleF rect)
		{
			Rectangle result = Rectangle.Truncate(rect);
			result.Height -= 1;
			result.Width -= 1;
			return result;
		}
		private static float GetTagHeight(float circleDiameter)
		{
			return circleDiameter + GetVerticalSpace(circleDiameter) + GetBorderHeight(circleDiameter);
		}
		private static float GetVerticalSpace(float circleDiameter)
		{
			return FLT_Spacer * circleDiameter * 2.0f;
		}
		private static float GetBorderHeight(float circleDiameter)
		{
			return FLT_BorderSize * circleDiameter * 2.0f;
		}
		/// <summary>
		/// Three circles plus gaps and borders, less 1: for diameter 5, 15 + 8 + 2 - 1 = 24, and
		/// GetTagHeight gives 5 + 4 + 2 = 11, so GetBestSize() returns 24 by 11.
		/// </summary>
		private static float GetTagWidth(float circleDiameter)
		{
			return circleDiameter * (float)INT_CircleCount + GetHorizontalSpace(circleDiameter) + GetBorderWidth(circleDiameter) - 1.0f;
		}
		private static float GetBorderWidth(float circleDiameter)
		{
			return FLT_BorderSize * circleDiameter * 2.0f;
		}
		private static SizeF GetTagSize(float circleDiameter)
		{
			return new SizeF(GetTagWidth(circleDiameter), GetTagHeight(circleDiameter));
		}
		private static void FillBackground(Graphics grfx, RectangleF rect)
		{
			using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
				grfx.FillRectangle(brush, rect);
		}
		private static void DrawBorder(Graphics grfx, RectangleF rect, Color color)
		{
			// Pen width is 0.2 of the diameter derived from rect, so the border thickens as the
			// button grows.
			using (Pen pen = new Pen(color, FLT_BorderSize * CircleDiameter(rect.Size)))
				grfx.DrawRectangle(pen, GetBorderRect(rect));
		}
		private static void DrawCircle(Graphics grfx, float x, float y, float diameter, Color color)
		{
			using (Brush brush = new SolidBrush(color))
			{
				// Antialiasing is switched on only for this fill; the finally block restores the
				// caller's SmoothingMode even if FillEllipse throws.
				SmoothingMode oldSmoothingMode = grfx.SmoothingMode;
				grfx.SmoothingMode = SmoothingMode.AntiAlias;
				try
				{
					grfx.FillEllipse(brush, x, y, diameter, diameter);
				}
				finally
				{
					grfx.SmoothingMode = oldSmoothingMode;
				}
			}
		}
		private static void DrawCircles(Graphics grfx, RectangleF rect, Color color, int opacity)
		{ // circles are drawn with the given opacity so they stay unobtrusive
			// Color.FromArgb throws ArgumentException when opacity is outside 0 to 255.
			Color newColor = Color.FromArgb(opacity, color);

			float diameter = CircleDiameter(rect.Size);
			// Centers the circles vertically, less one pixel: for an 11-high rect and diameter
			// 4.8, y = Top + 2.6.
			float y = rect.Top + (rect.Height - diameter - 1.0f) / 2.0f;
			float spacer = FLT_Spacer * diameter; // on left and then one between each circle
			// For a 24-wide rect at Left 0, diameter 4.8 gives spacer 1.92 and x = 1.88, so the
			// circles start at 1.88, 8.6 and 15.32.
			float x = FLT_BorderSize * diameter + spacer - 1.0f; // Horiz border plus left side Spacer
			for(int i = 0;i < INT_CircleCount;i++)
			{
				DrawCircle(grfx, rect.Left + x, y, diameter, newColor);
				x += diameter + spacer;
			}
		}
		private static void DrawCircle(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, double x, double y, double diameter, DevExpress.ZenmeRix.Platform.Drawing.ColorProperty color)
		{
			context.DrawEllipse(color, 1.0, null, null, null, x, y, diameter, diameter);
		}
		#endregion

		public static SizeF GetBestSize()
		{
			return GetTagSize(CircleDiameter());
		}

		/// <summary>
		/// Size converts implicitly to SizeF, which selects the float CircleDiameter; for 50 by 22
		/// the diameter is 10 and the best size 49 by 22.
		/// </summary>
		public static SizeF GetBestSize(Size size)
		{
			return GetTagSize(CircleDiameter(size));
		}

		public static void DrawButton(Graphics gr, RectangleF rect, bool fillBackground, bool drawBorder, Color borderColor, Color color)
		{
			// Passes opacity 255, so the circles are fully opaque.
			DrawButton(gr, rect, fillBackground, drawBorder, borderColor, color, 255);
		}

		public static void DrawButton(Graphics gr, RectangleF rect, bool fillBackground, bool drawBorder, Color borderColor, Color color, int opacity)
		{
			// Background and border are optional and are painted first, so the circles lie on top
			// of them.
			if (fillBackground)
				FillBackground(gr, rect);
			if (drawBorder)
				DrawBorder(gr, rect, borderColor);

			DrawCircles(gr, rect, color, opacity);
		}

		public static void DrawButton(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, DevExpress.ZenmeRix.Platform.Drawing.Rect rect, DevExpress.ZenmeRix.Platform.Drawing.ColorProperty borderColor, DevExpress.ZenmeRix.Platform.Drawing.ColorProperty color)
		{
			context.DrawRectangle(color, 0.0, borderColor, 0.0, 1.0, rect);

			// Circles
			double y, x;
			double diameter = CircleDiameter(rect.Size);
			// As in the Graphics overload, y is offset by rect.Top, so the circles are placed
			// relative to the button rectangle vertically.
			y = rect.Top + ((double)rect.Size.Height.Value - diameter) / 2.0;
			double spacer = FLT_Spacer * diameter; // between each circle
			// Unlike the Graphics overload, neither x nor y subtracts an extra pixel here, so the
			// circles sit one pixel further right and half a pixel lower for the same rectangle.
			x = FLT_BorderSize * diameter + spacer; // Horiz border plus left side Spacer
			for (int i = 0; i < INT_CircleCount; i++)
			{
				DrawCircle(context, rect.Left + x, y, diameter, color);
				x += diameter + spacer;
			}
		}
	}
}
