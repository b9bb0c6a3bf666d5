using System;
using System.Windows.Media;

namespace DevExpress.CodeRush.WPFUserControls.ColorProcessing {
    /// <summary>A colour as hue, saturation and value, each a fraction from 0 to 1.</summary>
    public class HSV {
        public HSV(double hue, double saturation, double value) {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }
        public double Hue { get; private set; }
        public double Saturation { get; private set; }
        public double Value { get; private set; }

        public Color ToRGB() {
            double h = (Hue - Math.Floor(Hue)) * 6;
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = Value * (1 - Saturation);
            double q = Value * (1 - Saturation * f);
            double t = Value * (1 - Saturation * (1 - f));
            double r, g, b;
            switch (sector) {
                case 0: r = Value; g = t; b = p; break;
                case 1: r = q; g = Value; b = p; break;
                case 2: r = p; g = Value; b = t; break;
                case 3: r = p; g = q; b = Value; break;
                case 4: r = t; g = p; b = Value; break;
                default: r = Value; g = p; b = q; break;
            }
            return Color.FromRgb(ToByte(r), ToByte(g), ToByte(b));
        }
        static byte ToByte(double fraction) {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, fraction)) * 255);
        }
    }
}
