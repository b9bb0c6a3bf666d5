/*
 * Static helpers for WPF colors: shifting the RGB brightness by a signed amount with clamping, and
 * replacing a color's alpha channel.
 */
using System;
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Editor;
namespace DevExpress.ZenmeRix.MefComponents.Helpers  {
	public class ColorHelper { 
		/// <summary>
		/// Adds in int so that a byte cannot wrap around, then clamps to 0..255; for example 200 +
		/// 100 gives 255 and 30 - 50 gives 0.
		/// </summary>
		static byte AdjustValue(byte value, int amount) {
			int result = value + amount;
			if(result < 0)
				return (byte)0;
			if(result > Byte.MaxValue)
				return Byte.MaxValue;
			return (byte)result;
		}
		public static Color AdjustBrightness(Color color, int amount) {
			byte alpha = color.A;
			byte red = color.R;
			byte green = color.G;
			byte blue = color.B;
			red = AdjustValue(red, amount);
			green = AdjustValue(green, amount);
			blue = AdjustValue(blue, amount);
			return Color.FromArgb(alpha, red, green, blue);
		}
		public static Color FromArgb(int alpha, Color color) {
			return Color.FromArgb((byte)alpha, color.R, color.G, color.B);
		 }
	}
}
