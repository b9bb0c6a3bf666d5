using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// An ARGB color of the drawing platform.
	/// </summary>
	public struct Color : IEquatable<Color> {
		public static readonly Color Zero = new Color();
		public static readonly Color Empty = Zero;
		readonly byte _A;
		readonly byte _R;
		readonly byte _G;
		readonly byte _B;

		Color(byte a, byte r, byte g, byte b) {
			_A = a;
			_R = r;
			_G = g;
			_B = b;
		}
		public byte A { get { return _A; } }
		public byte R { get { return _R; } }
		public byte G { get { return _G; } }
		public byte B { get { return _B; } }
		public bool IsEmpty { get { return this == Empty; } }
		public bool IsZero { get { return this == Zero; } }

		static byte CheckByte(int value, string name) {
			if (value < 0 || value > 255)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value of '{0}' is not valid for '{1}'. '{1}' should be greater than or equal to 0 and less than or equal to 255.", value, name));
			return (byte)value;
		}
		public static Color FromArgb(int alpha, int red, int green, int blue) {
			return new Color(CheckByte(alpha, "alpha"), CheckByte(red, "red"), CheckByte(green, "green"), CheckByte(blue, "blue"));
		}
		/// <summary>
		/// The base color with another alpha.
		/// </summary>
		public static Color FromArgb(int alpha, Color baseColor) {
			return new Color(CheckByte(alpha, "alpha"), baseColor._R, baseColor._G, baseColor._B);
		}
		public static Color FromArgb(int red, int green, int blue) {
			return FromArgb(255, red, green, blue);
		}
		public static Color FromArgb(int argb) {
			return new Color((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
		}
		public static Color FromRgb(byte red, byte green, byte blue) {
			return new Color(255, red, green, blue);
		}
		/// <summary>
		/// The color lighter (positive amount) or darker (negative amount): the amount is added to
		/// each of red, green and blue, kept within 0..255; alpha stays.
		/// </summary>
		public static Color AdjustBrightness(Color color, int amount) {
			return new Color(color._A, Clamp(color._R + amount), Clamp(color._G + amount), Clamp(color._B + amount));
		}
		static byte Clamp(int value) {
			return (byte)Math.Max(0, Math.Min(255, value));
		}
		public int ToArgb() {
			return (_A << 24) | (_R << 16) | (_G << 8) | _B;
		}

		public T ConvertTo<T>() {
			return PlatformEngine.ConvertBack<T>(this);
		}
		public static T ConvertTo<T>(Color color) {
			return color.ConvertTo<T>();
		}
		/// <summary>
		/// A platform color (System.Drawing.Color, System.Windows.Media.Color) as a platform-neutral
		/// one, through the registered converter of its type.
		/// </summary>
		public static Color ConvertFrom(object platformColor) {
			return (Color)PlatformEngine.ConvertFromPlatform(platformColor);
		}

		public static bool operator ==(Color c1, Color c2) {
			return c1.Equals(c2);
		}
		public static bool operator !=(Color c1, Color c2) {
			return !c1.Equals(c2);
		}
		public bool Equals(Color other) {
			return _A == other._A && _R == other._R && _G == other._G && _B == other._B;
		}
		public override bool Equals(object obj) {
			return obj is Color && Equals((Color)obj);
		}
		public override int GetHashCode() {
			return ToArgb();
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "#{0:X8}", ToArgb());
		}
	}
}
