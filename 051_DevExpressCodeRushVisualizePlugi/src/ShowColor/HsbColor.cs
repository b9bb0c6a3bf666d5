/*
 * A hue, saturation and brightness color whose three components are clamped to 0..1, with an
 * optional transparency that sets Alpha. ToArgb converts it to 0..255 channels by 60-degree hue
 * sectors. Three comparers built from shared sign helpers sort colors by hue, lightness or
 * saturation, each breaking ties with the other measures; small differences count as equal, and
 * transparent colors sort after opaque ones.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    public sealed class HsbColor {
        /// <summary>
        /// Out-of-range input is clamped, not rejected: a hue of 1.3 becomes 1.0 and -0.2 becomes
        /// 0.
        /// </summary>
        public HsbColor(double hue, double saturation, double brightness) {
            Hue = InBounds(hue, 0.0, 1.0);
            Saturation = InBounds(saturation, 0.0, 1.0);
            Brightness = InBounds(brightness, 0.0, 1.0);
        }
        public HsbColor(double transparency, double hue, double saturation, double brightness) : this(hue, saturation, brightness) {
            // Alpha is 1 minus this value: a transparency of 0.25 gives Alpha 0.75, and ToArgb
            // turns that into round(191.25) = 191.
            _Transparency = transparency;
        }
        static double InBounds(double value, double low, double high) {
            return Math.Min(Math.Max(value, low), high);
        }
        static int InBoundsInt(double value, double low, double high) {
            return (int)Math.Round(Math.Min(Math.Max(value, low), high));
        }
        public ArgbColor ToArgb() {
            // With zero saturation all three channels equal brightness times 255, so the result is
            // a grey.
            double cMax = Brightness * 255.0;
            double cMid = cMax;
            double cMin = cMax;
            double colorRange = cMax;
            if(Saturation != 0.0) {
                double max = cMax;
                // min is the part of the range that saturation removes, and _min is the lowest
                // channel value.
                double min =  Saturation * cMax;
                double _min = cMax - min;
                // In each 60-degree sector one channel sits at max, one at _min, and the third
                // moves linearly between them. For hue 0.5 (180 degrees), saturation 1 and
                // brightness 1: max 255, min 255, _min 0, the 180..240 branch gives 0, 255 and
                // 255.
                double hue = (Hue) * 360.0;
                if(hue < 60) {
                    cMax = max;
                    cMid = (hue) * min / 60 + _min;
                    cMin = _min;
                }
                else if(hue < 120) {
                    cMax = -(hue - 120) * min / 60 + _min;
                    cMid = max;
                    cMin = _min;
                }
                else if(hue < 180) {
                    cMax = _min;
                    cMid = max;
                    cMin = (hue - 120) * min / 60 + _min;
                }
                else if(hue < 240) {
                    cMax = _min;
                    cMid = -(hue - 240) * min / 60 + _min;
                    cMin = max;
                }
                else if(hue < 300) {
                    cMax = (hue - 240) * min / 60 + _min;
                    cMid = _min;
                    cMin = max;
                }
                else if(hue <= 360) {
                    cMax = max;
                    cMid = _min;
                    cMin = -(hue - 360) * min / 60 + _min;
                }
                else {
                    cMax = 0;
                    cMid = 0;
                    cMin = 0;
                }
            }
            // Every channel is clamped to 0..255 and rounded; default Alpha 1 gives 255.
            return new ArgbColor(InBoundsInt(255 * Alpha, 0, 255), InBoundsInt(cMax, 0, 255), InBoundsInt(cMid, 0, 255), InBoundsInt(cMin, 0, 255));
        }
        public double Hue { get; }
        public double Saturation { get; }
        public double Brightness { get; }

        double _Transparency;
        public double Alpha { get { return 1.0 - _Transparency; } set { _Transparency = 1 - value; } }
        /// <summary>
        /// Each of these properties returns a new comparer instance.
        /// </summary>
        public static IComparer<HsbColor> HueComparer { get { return new HsbHueComparer(); } }
        public static IComparer<HsbColor> LightnessComparer { get { return new HsbLightnessComparer(); } }
        public static IComparer<HsbColor> SaturationComparer { get { return new HsbSaturationComparer(); } }
        abstract class HsbComparer : IComparer<HsbColor> {
            public abstract int Compare(HsbColor x, HsbColor y);
            /// <summary>
            /// Lightness is the mean of the highest and lowest channel scaled to 0..1: channels
            /// 255, 0, 0 give (1 + 0) / 2 = 0.5.
            /// </summary>
            double GetLightnes(byte r, byte g, byte b) {
                double maxColor = (double)r / 255;
                double midColor = (double)g / 255;
                double minColor = (double)b / 255;
                double maxC = maxColor;
                maxC = Math.Max(midColor, maxC);
                maxC = Math.Max(minColor, maxC);
                double minC = maxColor;
                minC = Math.Min(midColor, minC);
                minC = Math.Min(minColor, minC);
                return (maxC + minC) / 2.0;
            }
            protected int GetHueSign(HsbColor x, HsbColor y) {
                // A color with zero alpha always sorts after the other one; the same check opens
                // each sign helper.
                if(y.Alpha == 0) { return -1; }
                if(x.Alpha == 0) { return 1; }
                double yHue = y.Hue * 360;
                double xHue = x.Hue * 360;
                double HueDelta = yHue - xHue;
                // Hues less than 2 degrees apart count as equal: 0.100 and 0.104 are 36 and 37.44
                // degrees, 1.44 apart, so 0. Otherwise a larger hue in y gives 1, so higher hues
                // come first.
                if(Math.Abs(HueDelta) < 2) { return 0; }
                return Math.Sign(HueDelta);
            }
            protected int GetSaturationSign(HsbColor x, HsbColor y) {
                if(y.Alpha == 0) { return -1; }
                if(x.Alpha == 0) { return  1; }
                double satDet = y.Saturation - x.Saturation;
                // Saturations less than 0.04 apart count as equal; the higher saturation comes
                // first.
                if(Math.Abs(satDet) < 0.04) { return 0; }
                return Math.Sign(satDet);
            }
            protected int GetLightnessSign(HsbColor x, HsbColor y) {
                if(y.Alpha == 0) { return -1; }
                if(x.Alpha == 0) { return 1; }
                ArgbColor yColor = y.ToArgb();
                ArgbColor xColor = x.ToArgb();
                double yLight = GetLightnes(yColor.Red, yColor.Green, yColor.Blue);
                // Lightness is measured on the converted channels, and a lighter x gives 1, so
                // darker colors come first.
                return Math.Sign(GetLightnes(xColor.Red, xColor.Green, xColor.Blue) - yLight);
            }
        }

        /// <summary>
        /// Orders by hue, then saturation, then lightness.
        /// </summary>
        sealed class HsbHueComparer : HsbComparer {
            public override int Compare(HsbColor x, HsbColor y) {
                int sign = GetHueSign(x, y);
                if(sign != 0) { return sign; }
                sign = GetSaturationSign(x, y);
                if(sign == 0) {
                    sign = GetLightnessSign(x, y);
                }
                return sign;
            }
        }

        /// <summary>
        /// Orders by lightness, then saturation, then hue.
        /// </summary>
        sealed class HsbLightnessComparer : HsbComparer {
            public override int Compare(HsbColor x, HsbColor y) {

                int sign = GetLightnessSign(x, y);
                if(sign != 0) { return sign; }
                sign = GetSaturationSign(x, y);
                if(sign == 0) {
                    sign = GetHueSign(x, y);
                }
                return sign;
            }
        }

        class HsbSaturationComparer : HsbComparer {
            /// <summary>
            /// Last tie-breaker: the color whose brightness lies nearer to 0.5 comes first.
            /// </summary>
            int GetBrightnessTieBreaker(HsbColor x, HsbColor y) {
                if(y.Alpha == 0) { return -1; }
                if(x.Alpha == 0) { return 1; }
                return Math.Sign(Math.Abs(x.Brightness - 0.5) - Math.Abs(y.Brightness - 0.5));
            }
            /// <summary>
            /// Orders by saturation, then hue, then lightness, then distance from mid brightness.
            /// </summary>
            public override int Compare(HsbColor x, HsbColor y) {
                int sign = GetSaturationSign(x, y);
                if(sign != 0) { return sign; }
                sign = GetHueSign(x, y);
                if(sign != 0) { return sign; }
                sign = GetLightnessSign(x, y);
                if(sign == 0) { return GetBrightnessTieBreaker(x, y); }
                return sign;

            }
        }

    }
}
