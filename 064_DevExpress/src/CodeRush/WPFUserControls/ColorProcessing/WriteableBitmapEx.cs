using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.WPFUserControls.ColorProcessing {
	public static class WriteableBitmapEx {
		public static int ColorToInt32(Color color) {
			// Byte order B,G,R,A on a little-endian machine packs as 0xAARRGGBB, e.g.
			// A=FF,R=10,G=20,B=30 gives 0xFF102030.
			var colorAsInt32 = BitConverter.ToInt32(new[] { color.B, color.G, color.R, color.A }, 0);
			return colorAsInt32;
		}
		public static Color ColorFromInt32(int color) {
			unsafe {
				// The byte casts keep only the low eight bits of each shift.
				byte a = (byte)(color >> 24);
				byte r = (byte)(color >> 16);
				byte g = (byte)(color >> 8);
				byte b = (byte)color;
				return Color.FromArgb(a, r, g, b);
			}
		}
		public static Color GetPixel(this WriteableBitmap bm, int x, int y) {
			unsafe {
				if(x >= bm.PixelWidth || y >= bm.PixelHeight) return Colors.Transparent;
				int* backBuffer = (int*)bm.BackBuffer;
				// The stride is in bytes and may include row padding, so it is divided by 4 to
				// count 32-bit pixels per row.
				int index = y * (bm.BackBufferStride / 4) + x;
				return ColorFromInt32(*(backBuffer + index));
			}
		}
		public static void SetPixel(this WriteableBitmap bm, int x, int y, Color color) {
			bm.SetPixel(x, y, ColorToInt32(color));
		}
		public static void SetPixel(this WriteableBitmap bm, int x, int y, int value) {
			unsafe {
				// Coordinates past the width or height are ignored.
				if(x >= bm.PixelWidth || y >= bm.PixelHeight) return;
				int* backBuffer = (int*)bm.BackBuffer;
				int index = y * (bm.BackBufferStride / 4) + x;
				*(backBuffer + index) = value;
			}
		}
	}
}
