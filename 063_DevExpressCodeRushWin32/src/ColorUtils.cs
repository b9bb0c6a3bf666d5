/*
 * Static helpers over the red, green and blue channels of System.Drawing.Color: inversion,
 * percentage blending, brightness shifts with clamping, and exact or per-channel tolerant
 * comparison. Each returned Color is built with Color.FromArgb from three channels, so its alpha
 * is 255 whatever the inputs' alpha was.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

namespace DevExpress.CodeRush.Win32
{
    public sealed class ColorUtils
    {
        /// <summary>
        /// The private constructor prevents instances, since every member is static.
        /// </summary>
        private ColorUtils()
        {
        }

        /// <summary>
        /// Adds aAmount and clamps the sum to 0..255; e.g. 200 + 80 gives 255 and 30 - 50 gives 0.
        /// </summary>
        static int AdjustValue(int aValue, int aAmount)
        {
            aValue += aAmount;
            if (aValue < 0)
                aValue = 0;
            else if (aValue > 255)
                aValue = 255;
            return aValue;
        }

        public static Color Invert(Color aColor)
        {
            int R = aColor.R;
            int G = aColor.G;
            int B = aColor.B;

            return Color.FromArgb(255 - R, 255 - G, 255 - B);
        }

        public static Color BlendColor(Color aColor1, Color aColor2)
        {
            return BlendColor(aColor1, aColor2, 50);
        }

        public static Color BlendColor(Color aColor1, Color aColor2, byte aPercentOfColor1)
        {
            // Values above 100 are capped, so the second color's weight never goes negative.
            if (aPercentOfColor1 > 100)
                aPercentOfColor1 = 100;

            int R1 = aColor1.R;
            int G1 = aColor1.G;
            int B1 = aColor1.B;

            int R2 = aColor2.R;
            int G2 = aColor2.G;
            int B2 = aColor2.B;

            int PercentOfColor2 = 100 - aPercentOfColor1;

            // Each channel is a weighted average truncated by integer division; e.g. 70 percent of
            // red 200 with 30 percent of red 100 gives (14000 + 3000) / 100 = 170.
            return Color.FromArgb((aPercentOfColor1 * R1 + PercentOfColor2 * R2) / 100,
                                  (aPercentOfColor1 * G1 + PercentOfColor2 * G2) / 100,
                                  (aPercentOfColor1 * B1 + PercentOfColor2 * B2) / 100);
        }

        public static Color AdjustBrightness(Color aColor, int aAmount)
        {
            int R = aColor.R;
            int G = aColor.G;
            int B = aColor.B;

            R = AdjustValue(R, aAmount);
            G = AdjustValue(G, aAmount);
            B = AdjustValue(B, aAmount);

            return Color.FromArgb(R, G, B);
        }

        public static bool IsMatch(Color aColor1, Color aColor2)
        {
            // Color equality also compares alpha and name state, so a named color and the same
            // ARGB value built with FromArgb do not match here.
            return aColor1 == aColor2;
        }

        /// <summary>
        /// The tolerance is inclusive per channel and alpha is ignored; e.g. tolerance 5 accepts a
        /// red difference of 5 but not 6, and a negative tolerance never matches.
        /// </summary>
        public static bool IsMatch(Color aColor1, Color aColor2, int aTolerance)
        {
            int R1 = aColor1.R;
            int G1 = aColor1.G;
            int B1 = aColor1.B;

            int R2 = aColor2.R;
            int G2 = aColor2.G;
            int B2 = aColor2.B;

            if (Math.Abs(R1 - R2) > aTolerance)
                return false;

            if (Math.Abs(G1 - G2) > aTolerance)
                return false;

            if (Math.Abs(B1 - B2) > aTolerance)
                return false;

            return true;
        }
    }

}
