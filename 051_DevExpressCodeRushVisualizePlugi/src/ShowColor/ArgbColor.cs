/*
 * Holds an immutable ARGB color with one byte per channel and value equality, and converts it to
 * and from GDI+ and WPF colors. Equality and hashing use all four channels, and ToHsb derives hue,
 * saturation and brightness from the red, green and blue bytes, adding an alpha-based value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    public sealed class ArgbColor : IEquatable<ArgbColor> {
        /// <summary>
        /// Each cast keeps only the low 8 bits in an unchecked context, so 256 becomes 0.
        /// </summary>
        public ArgbColor(int alpha, int red, int green, int blue) {
            Alpha = (byte)alpha;
            Red = (byte)red;
            Green = (byte)green;
            Blue = (byte)blue;
        }
        public static ArgbColor FromGdiColor(Color color) {
            return new ArgbColor(color.A, color.R, color.G, color.B);
        }
        public static ArgbColor FromWpfColor(System.Windows.Media.Color color) {
            return new ArgbColor(color.A, color.R, color.G, color.B);
        }
        internal System.Windows.Media.Color ToWpf() {
            return System.Windows.Media.Color.FromArgb(Alpha, Red, Green, Blue);
        }
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode() {
            // Packs the channels with alpha in the top byte, so A=1,R=2,G=3,B=4 gives 0x01020304.
            return (((Alpha << 8) + Red << 8) + Green << 8) + Blue;
        }

        public bool Equals(ArgbColor other) {
            if(other == null)
                return false;
            return Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;
        }
        public override string ToString() {
            return string.Format("{0}: {1} {2}: {3} {4}: {5} {6}: {7}", "Alpha", Alpha, "Red", Red, "Green", Green, "Blue", Blue);
        }
        public byte Alpha { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public override bool Equals(object obj) {
            var other = obj as ArgbColor;
            return Equals(other);
        }
        public static bool operator ==(ArgbColor a, ArgbColor b) {
            // The casts to object keep the null checks from calling this operator again, and two
            // nulls compare equal.
            if(((object)a) != null)
                return a.Equals(b);
            return ((object)b) == null;
        }
        public static bool operator !=(ArgbColor a, ArgbColor b) {
            return !(a == b);
        }
        public HsbColor ToHsb() {
            double max = this.Red;
            double squash = this.Green;
            double blue = this.Blue;
            double top = Math.Max(max, Math.Max(squash, blue));
            // Black returns early, which also avoids dividing by zero later.
            if(top <= 0.0) {
                return new HsbColor(0.0, 0.0, 0.0);
            }
            double bottom = Math.Min(max, Math.Min(squash, blue));
            double proto = top - bottom;
            double topcalc = 0.0;
            // Grays, where every channel is equal, keep hue 0.
            if(top > bottom) {
                // The branch depends on the largest channel: pure green gives (0-0)/255*60+120 =
                // 120 degrees.
                if(squash == top)
                    topcalc = (blue - max) / proto * 60.0 + 120.0;
                else if(blue == top)
                    topcalc = (max - squash) / proto * 60.0 + 240.0;
                else if(blue > squash)
                    topcalc = (squash - blue) / proto * 60.0 + 360.0;
                else
                    topcalc = (squash - blue) / proto * 60.0;
                if(topcalc < 0.0)
                    topcalc += 360.0;
            }
            // Turns degrees into a fraction, so 120 becomes about 0.333.
            topcalc = topcalc / 360.0;
            // The first argument is 0 for opaque and 1 for fully transparent, and saturation is
            // the channel spread divided by the largest channel.
            return new HsbColor(1.0 - this.Alpha / 255.0, topcalc, proto / top, top / 255.0);
        }
    }
}
