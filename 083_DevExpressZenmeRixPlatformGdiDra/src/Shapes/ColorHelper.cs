/*
 * Derives copies of a color that keep its RGB values and change only the alpha channel.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;

    public static class ColorHelper {
        public static Color ReduceOpacity(Color color, byte divisor) {
            byte reducedOpacity = (byte) (color.A / divisor);
            return Color.FromArgb(reducedOpacity, color);
        }

        public static Color ReduceOpacity(Color color) {
            // Halves alpha with integer division, so 255 becomes 127 and 1 becomes 0.
            byte reducedOpacity = (byte) (color.A / 2);
            return Color.FromArgb(reducedOpacity, color);
        }

        public static Color SetOpacity(double opacity, Color baseColor) {
            // Opacity must lie between 0 and 1, since FromArgb rejects alpha outside 0-255; the
            // product is truncated, so 0.5 gives 127.
            return Color.FromArgb((int) (255 * opacity), baseColor);
        }
    }
}
