using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DevExpress.CodeRush.Drawing {
	/// <summary>
	/// Colour and image helpers for settings files and cached action glyphs: colours are stored as
	/// text, images as base-64 PNG, and bitmaps can be recoloured pixel by pixel.
	/// </summary>
	public static class GraphicUtilities {
		public delegate void ColorFilterHandler(Color oldColor, out Color newColor);

		/// <summary>
		/// Runs every pixel of the bitmap through filter, writing back the colour it gives.
		/// </summary>
		public static void FilterColors(Bitmap bitmap, ColorFilterHandler filter) {
			if (bitmap == null || filter == null)
				return;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++) {
					Color newColor;
					filter(bitmap.GetPixel(x, y), out newColor);
					bitmap.SetPixel(x, y, newColor);
				}
		}
		/// <summary>
		/// A known colour by its name ("Red"), any other as "#AARRGGBB"; StringToColor reads both.
		/// </summary>
		public static string ColorToString(Color color) {
			if (color.IsNamedColor)
				return color.Name;
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
		}
		/// <summary>
		/// Reads what ColorToString writes, and "#RRGGBB" or "R, G, B" too; throws on other text.
		/// </summary>
		public static Color StringToColor(string value) {
			if (string.IsNullOrEmpty(value))
				return Color.Empty;
			value = value.Trim();
			if (value.StartsWith("#") && value.Length == 9)
				return Color.FromArgb(Convert.ToInt32(value.Substring(1), 16));
			return (Color)new ColorConverter().ConvertFromInvariantString(value);
		}
		public static string ImageToBase64String(Image image) {
			if (image == null)
				return string.Empty;
			using (MemoryStream stream = new MemoryStream()) {
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}
		/// <summary>
		/// The bitmap ImageToBase64String wrote; null for empty text.
		/// </summary>
		public static Bitmap ImageFromBase64String(string text) {
			if (string.IsNullOrEmpty(text))
				return null;
			using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
				return new Bitmap(stream);
		}
		/// <summary>
		/// foreColor, unless it is too close in brightness to backColor to be read on it; then
		/// black or white, whichever stands out more.
		/// </summary>
		public static Color MakeVisibleForeColor(Color backColor, Color foreColor) {
			const float MinDifference = 0.3f;
			if (Math.Abs(foreColor.GetBrightness() - backColor.GetBrightness()) >= MinDifference)
				return foreColor;
			return backColor.GetBrightness() > 0.5f ? Color.Black : Color.White;
		}
	}
}
