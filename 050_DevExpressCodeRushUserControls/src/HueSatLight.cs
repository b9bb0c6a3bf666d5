using System;
using PlatformColor = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// A colour as hue, saturation and lightness, each from 0 to 1, converted from and back to red,
	/// green and blue. Values set outside 0..1 are clamped; the alpha of the source colour is kept.
	/// </summary>
	public class HueSatLight {
		double _Hue;
		double _Saturation;
		double _Lightness;
		readonly byte _Alpha;

		public HueSatLight(PlatformColor color) {
			_Alpha = color.A;
			double red = color.R / 255d;
			double green = color.G / 255d;
			double blue = color.B / 255d;
			double max = Math.Max(red, Math.Max(green, blue));
			double min = Math.Min(red, Math.Min(green, blue));
			double delta = max - min;
			_Lightness = (max + min) / 2;
			if (delta == 0) {
				_Hue = 0;
				_Saturation = 0;
				return;
			}
			_Saturation = _Lightness <= 0.5 ? delta / (max + min) : delta / (2 - max - min);
			double hue;
			if (max == red)
				hue = (green - blue) / delta;
			else if (max == green)
				hue = 2 + (blue - red) / delta;
			else
				hue = 4 + (red - green) / delta;
			hue /= 6;
			if (hue < 0)
				hue += 1;
			_Hue = hue;
		}

		static double Clamp(double value) {
			return Math.Max(0, Math.Min(1, value));
		}
		static double HueToChannel(double p, double q, double hue) {
			if (hue < 0)
				hue += 1;
			if (hue > 1)
				hue -= 1;
			if (hue < 1d / 6)
				return p + (q - p) * 6 * hue;
			if (hue < 1d / 2)
				return q;
			if (hue < 2d / 3)
				return p + (q - p) * (2d / 3 - hue) * 6;
			return p;
		}
		static int ToByte(double channel) {
			return (int)Math.Round(Clamp(channel) * 255);
		}

		public double Hue {
			get { return _Hue; }
			set { _Hue = Clamp(value); }
		}
		public double Saturation {
			get { return _Saturation; }
			set { _Saturation = Clamp(value); }
		}
		public double Lightness {
			get { return _Lightness; }
			set { _Lightness = Clamp(value); }
		}
		/// <summary>The perceived brightness of the colour, from 0 (black) to 1 (white).</summary>
		public double GrayScale {
			get {
				PlatformColor color = AsRGB;
				return (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255d;
			}
		}
		/// <summary>Whether the colour looks light, so dark text or lines stand out on it.</summary>
		public bool IsLight {
			get { return GrayScale >= 0.5; }
		}
		public PlatformColor AsRGB {
			get {
				if (_Saturation == 0) {
					int gray = ToByte(_Lightness);
					return PlatformColor.FromArgb(_Alpha, gray, gray, gray);
				}
				double q = _Lightness < 0.5 ? _Lightness * (1 + _Saturation) : _Lightness + _Saturation - _Lightness * _Saturation;
				double p = 2 * _Lightness - q;
				return PlatformColor.FromArgb(_Alpha,
					ToByte(HueToChannel(p, q, _Hue + 1d / 3)),
					ToByte(HueToChannel(p, q, _Hue)),
					ToByte(HueToChannel(p, q, _Hue - 1d / 3)));
			}
		}
	}
}
