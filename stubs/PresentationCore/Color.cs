// Stand-in for WPF's colour (WPF can't run here): the four channels, compared by value.
namespace System.Windows.Media
{
	public struct Color : IEquatable<Color>
	{
		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
		public static Color FromRgb(byte r, byte g, byte b) => FromArgb(255, r, g, b);

		public bool Equals(Color other) => A == other.A && R == other.R && G == other.G && B == other.B;
		public override bool Equals(object obj) => obj is Color other && Equals(other);
		public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
		public static bool operator ==(Color left, Color right) => left.Equals(right);
		public static bool operator !=(Color left, Color right) => !left.Equals(right);
	}
}
