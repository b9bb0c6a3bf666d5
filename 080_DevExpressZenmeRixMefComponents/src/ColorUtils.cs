/*
 * Builds a color whose alpha, red, green and blue bytes are all random.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.MefComponents {
	static class ColorUtils {
		public static Color GetRandomColor() {
			Byte[] b = new Byte[4];
			Random rnd = new Random();
			rnd.NextBytes(b);
			return Color.FromArgb(b[0], b[1], b[2], b[3]);
		}
	}
}
