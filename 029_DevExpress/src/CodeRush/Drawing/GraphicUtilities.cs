using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;

namespace DevExpress.CodeRush.Drawing {
	/// <summary>
	/// Colors and images in the text forms the settings and the loader's cache store them in, and
	/// per-pixel color filtering of bitmaps.
	/// </summary>
	public static class GraphicUtilities {
		public delegate void ColorFilterHandler(Color oldColor, out Color newColor);

		/// <summary>
		/// A known or system color is written by its name, any other as "#AARRGGBB".
		/// </summary>
		public static string ColorToString(Color color) {
			if (color.IsEmpty)
				return string.Empty;
			if (color.IsNamedColor)
				return color.Name;
			return string.Format("#{0:X8}", color.ToArgb());
		}
		/// <summary>
		/// Reads what ColorToString writes: "#AARRGGBB", "#RRGGBB" (opaque), or a color name. An
		/// empty string gives Color.Empty; anything else throws FormatException.
		/// </summary>
		public static Color StringToColor(string value) {
			if (value == null || value.Trim().Length == 0)
				return Color.Empty;
			value = value.Trim();
			if (value[0] == '#') {
				string hex = value.Substring(1);
				if (hex.Length != 6 && hex.Length != 8)
					throw new FormatException("Invalid color string: " + value);
				int argb = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				if (hex.Length == 6)
					argb |= unchecked((int)0xFF000000);
				return Color.FromArgb(argb);
			}
			Color named = Color.FromName(value);
			if (!named.IsKnownColor)
				throw new FormatException("Invalid color string: " + value);
			return named;
		}
		public static string ImageToBase64String(Image image) {
			if (image == null)
				return string.Empty;
			using (MemoryStream stream = new MemoryStream()) {
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}
		public static Bitmap ImageFromBase64String(string value) {
			if (string.IsNullOrEmpty(value))
				return null;
			byte[] bytes = Convert.FromBase64String(value);
			using (MemoryStream stream = new MemoryStream(bytes))
				return new Bitmap(Image.FromStream(stream));
		}
		/// <summary>
		/// Replaces every pixel of the bitmap by the color the handler gives for it.
		/// </summary>
		public static void FilterColors(Bitmap bitmap, ColorFilterHandler handler) {
			if (bitmap == null || handler == null)
				return;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++) {
					Color newColor;
					handler(bitmap.GetPixel(x, y), out newColor);
					bitmap.SetPixel(x, y, newColor);
				}
		}
		/// <summary>
		/// Keeps the fore color unless its brightness is too close to the back color's to read;
		/// then black or white, whichever stands out more, takes its place.
		/// </summary>
		public static Color MakeVisibleForeColor(Color backColor, Color foreColor) {
			const int MinBrightnessDifference = 80;
			int back = Brightness(backColor);
			if (Math.Abs(back - Brightness(foreColor)) >= MinBrightnessDifference)
				return foreColor;
			return back > 127 ? Color.Black : Color.White;
		}
		static int Brightness(Color color) {
			return (color.R * 299 + color.G * 587 + color.B * 114) / 1000;
		}
	}
}
