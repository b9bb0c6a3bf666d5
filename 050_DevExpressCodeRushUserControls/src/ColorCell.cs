/*
 * Holds one color swatch at a position, with a size shared by every swatch. Setting Color rebuilds
 * the fill brush and derives shadow and highlight border colors. Draw paints the fill, a bevel
 * that flips for the selected cell, and a focus rectangle for the focused cell; ContainsPoint
 * hit-tests the same bounds. Color must be set before Draw, because only its setter creates the
 * brush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform;
using Color = System.Drawing.Color;

namespace DevExpress.CodeRush.UserControls {
	public class ColorCell {
		/// <summary>
		/// Static, so changing Width or Height resizes every cell for both drawing and hit-testing.
		/// </summary>
		public static int Width = 24;
		public static int Height = 15;
		public static int BorderBrightnessAdjust = 35;
		private int _X,_Y;
		internal Color _ShadowColor;
		internal Color _HighlightColor;
		private Color _Color;
		private Brush _FillBrush;
		private static int AdjustValue(int aValue, int aAmount) {
			aValue += aAmount;
			if (aValue < 0) {
				aValue = 0;
			}
			else if (aValue > 255) {
				aValue = 255;
			}
			return aValue;
		}
		internal static Color AdjustBrightness(Color aColor, int aAmount) {
			DevExpress.ZenmeRix.Platform.Drawing.Color platformColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)(object)PlatformEngine.Convert<Color>(aColor);
			HueSatLight hueSatLight = new HueSatLight(platformColor);
			// aAmount is read as hundredths, so 35 raises lightness by 0.35.
			hueSatLight.Lightness = hueSatLight.Lightness + aAmount / 100d;
			return PlatformEngine.ConvertBack<Color>((object)hueSatLight.AsRGB);
		}
		public static Color Blend(Color aColor1, Color aColor2, float aPercentOfColor1) {
			if (aPercentOfColor1 > 100f) {
				aPercentOfColor1 = 100f;
			}
			int Color1R = aColor1.R;
			int Color1G = aColor1.G;
			int Color1B = aColor1.B;
			int Color2R = aColor2.R;
			int Color2G = aColor2.G;
			int Color2B = aColor2.B;
			// Only the upper bound is clamped. The result is opaque and truncated: blending red
			// 150 with black at 66.666664 gives 100, and with white at 50 gives (7500 + 12750) /
			// 100 = 202.
			float Color2Percent = 100f - aPercentOfColor1;
			return Color.FromArgb((int)((float)((aPercentOfColor1 * Color1R) + (Color2Percent * Color2R)) / 100f), (int)((float)((aPercentOfColor1 * Color1G) + (Color2Percent * Color2G)) / 100f), (int)((float)((aPercentOfColor1 * Color1B) + (Color2Percent * Color2B)) / 100f));
		}
		private void CalculateBorderColors() {
			_ShadowColor = Blend(_Color, Color.Black, 66.666664f);
			_HighlightColor = Blend(_Color, Color.White, 50f);
		}
		internal void Draw(Graphics aGraphics, ColorCell aSelectedCell, ColorCell aFocusedCell) {
			Pen HighlightPen, ShadowPen;
			// Swapping the pens puts the dark edge top-left, so the selected cell looks pressed
			// in.
			if (this == aSelectedCell) {
				HighlightPen = new Pen(_ShadowColor);
				ShadowPen = new Pen(_HighlightColor);
			}
			else {
				HighlightPen = new Pen(_HighlightColor);
				ShadowPen = new Pen(_ShadowColor);
			}
			Rectangle bounds = new Rectangle(X, Y, Width, Height);
			aGraphics.FillRectangle(_FillBrush, bounds);
			// The edges end at Width - 1 and Height - 1 so the bevel stays inside the filled
			// rectangle.
			aGraphics.DrawLine(HighlightPen, X, Y, X + Width - 1, Y);
			aGraphics.DrawLine(HighlightPen, X, Y, X, Y + Height - 1);
			aGraphics.DrawLine(ShadowPen, X + Width - 1, Y, X + Width - 1, Y + Height - 1);
			aGraphics.DrawLine(ShadowPen, X, Y + Height - 1, X + Width - 1, Y + Height - 1);
			HighlightPen.Dispose();
			ShadowPen.Dispose();
			if (this == aFocusedCell) {
				ControlPaint.DrawFocusRectangle(aGraphics, bounds, _ShadowColor, _HighlightColor);
			}
		}
		public bool ContainsPoint(int aX,  int aY) {
			// The strict comparisons leave out the left and top border pixels.
			return aX > X && aX < X + Width && aY > Y && aY < Y + Height;
		}
		public Color Color {
			get { return _Color; }
			set {
				_Color = value;
				// Disposes the old brush so each color change doesn't leave one behind.
				if (_FillBrush != null)
					_FillBrush.Dispose();
				_FillBrush = new System.Drawing.SolidBrush(_Color);
				CalculateBorderColors();
			}
		}
		public int X {
			get { return _X; }
			set { _X = value; }
		}
		public int Y {
			get { return _Y; }
			set { _Y = value; }
		}
	}
}
