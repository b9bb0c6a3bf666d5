/*
 * Converts WPF colors between RGB and hue, saturation and lightness, with all three HSL components
 * on a 0 to 1 scale. FromRGB builds a value from a color and ToRGB turns it back; alpha is neither
 * read nor kept, so ToRGB always gives an opaque color. The Saturation and Lightness setters clamp
 * to 0..1, while Hue and the constructor store values as given.
 */
using System;
using System.Windows.Media;

namespace CR_KeyMappingsWindow
{
    public struct HSL
    {
        private float _Hue;
        private float _Saturation;
        private float _Lightness;

        public HSL(float hue, float saturation, float lightness)
        {
            _Hue = hue;
            _Saturation = saturation;
            _Lightness = lightness;
        }

        /// <summary>
        /// Channels are scaled to 0..1 and lightness is the mean of max and min; grays (delta 0)
        /// keep hue and saturation at 0. Example: pure red (255, 0, 0) gives lightness 0.5,
        /// saturation 1 / (2 - 1) = 1, and since red is max, hue = deltaB - deltaG = 0.6667 -
        /// 0.6667 = 0.
        /// </summary>
        static void RgbToHsl(Color color, out float hue, out float saturation, out float lightness)
        {
            float r = (float)(color.R / 255.0);
            float g = (float)(color.G / 255.0);
            float b = (float)(color.B / 255.0);

            float min = Math.Min(Math.Min(r, g), b);
            float max = Math.Max(Math.Max(r, g), b);
            float delta = max - min;

            hue = 0;
            saturation = 0;
            lightness = (float)((max + min) / 2.0);
            if (delta == 0)
                return;
            if (lightness < 0.5)
                saturation = (float)(delta / (max + min));
            else
                saturation = (float)(delta / (2.0 - max - min));

            float deltaR = ((max - r) / 6f + delta / 2f) / delta;
            float deltaG = ((max - g) / 6f + delta / 2f) / delta;
            float deltaB = ((max - b) / 6f + delta / 2f) / delta;
            if (r == max)
                hue = deltaB - deltaG;
            else if (g == max)
                hue = (float)(1.0 / 3.0 + deltaR - deltaB);
            else if (b == max)
                hue = (float)(2.0 / 3.0 + deltaG - deltaR);

            // Wraps hue back into 0..1 after the per-channel offsets.
            if (hue < 0)
                hue += 1;
            if (hue > 1)
                hue -= 1;
        }

        /// <summary>
        /// Gives one channel from the lower and upper ramp values; vH is shifted by one unit at
        /// most, which covers the ±1/3 offsets around a 0..1 hue. The branches trace the ramp
        /// rising, flat at the top, falling, then flat at the bottom.
        /// </summary>
        float HueToRgb(float v1, float v2, float vH)
        {
            if (vH < 0)
                vH += 1;

            if (vH > 1)
                vH -= 1;

            if ((6 * vH) < 1)
                return (v1 + (v2 - v1) * 6 * vH);

            if ((2 * vH) < 1)
                return (v2);

            if ((3 * vH) < 2)
                return (v1 + (v2 - v1) * ((2.0f / 3.0f) - vH) * 6);

            return (v1);
        }

        /// <summary>
        /// The outputs come back in hue, saturation, lightness order and go into the constructor in
        /// that same order.
        /// </summary>
        public static HSL FromRGB(Color color)
        {
            float r, g, b;
            RgbToHsl(color, out r, out g, out b);
            return new HSL(r, g, b);
        }

        /// <summary>
        /// Saturation 0 gives a gray: lightness 0.5 yields (byte)127.5 = 127 per channel, since the
        /// cast truncates. Otherwise red and blue sample the hue a third ahead and behind; hue 0
        /// with v1 0 and v2 1 returns (255, 0, 0).
        /// </summary>
        public Color ToRGB()
        {
            byte r = 0, g = 0, b = 0;

            if (_Saturation == 0)
            {
                byte value = (byte)(_Lightness * (float)255.0);
                r = value;
                g = value;
                b = value;
            }
            else
            {
                float v1, v2;

                // v2 is the upper and v1 the lower ramp value; lightness 0.5 with saturation 1
                // gives v2 = 1 and v1 = 0.
                v2 = (_Lightness < 0.5) ? (_Lightness * (1 + _Saturation)) : ((_Lightness + _Saturation) - (_Lightness * _Saturation));
                v1 = (2 * _Lightness) - v2;

                r = (byte)(255 * HueToRgb(v1, v2, _Hue + 0.333333333f));
                g = (byte)(255 * HueToRgb(v1, v2, _Hue));
                b = (byte)(255 * HueToRgb(v1, v2, _Hue - 0.333333333f));
            }

            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Not clamped; ToRGB only wraps it by one unit, so values well outside 0..1 do not map to
        /// a proper hue.
        /// </summary>
        public float Hue
        {
            get { return _Hue; }
            set { _Hue = value; }
        }
        /// <summary>
        /// Clamps to 0..1, e.g. 1.2 becomes 1 and -0.1 becomes 0.
        /// </summary>
        public float Saturation
        {
            get { return _Saturation; }
            set
            {
                _Saturation = value;
                if (_Saturation > 1)
                    _Saturation = 1;
                if (_Saturation < 0)
                    _Saturation = 0;
            }
        }
        public float Lightness
        {
            get { return _Lightness; }
            set
            {
                _Lightness = value;
                if (_Lightness > 1)
                    _Lightness = 1;
                if (_Lightness < 0)
                    _Lightness = 0;
            }
        }
    }

}
