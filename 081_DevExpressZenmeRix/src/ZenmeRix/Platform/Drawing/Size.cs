using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	public struct Size : IEquatable<Size> {
		public static readonly Size Zero = new Size(0d, 0d);
		public static readonly Size Empty = Zero;
		Coordinate _Width;
		Coordinate _Height;
		public Size(double width, double height) {
			_Width = width;
			_Height = height;
		}
		public Coordinate Width {
			get { return _Width; }
			set { _Width = value; }
		}
		public Coordinate Height {
			get { return _Height; }
			set { _Height = value; }
		}
		public bool IsZero {
			get { return _Width.Value == 0d && _Height.Value == 0d; }
		}
		public bool IsEmpty {
			get { return IsZero; }
		}
		public static bool operator ==(Size s1, Size s2) {
			return s1.Equals(s2);
		}
		public static bool operator !=(Size s1, Size s2) {
			return !s1.Equals(s2);
		}
		public bool Equals(Size other) {
			return _Width.Equals(other._Width) && _Height.Equals(other._Height);
		}
		public override bool Equals(object obj) {
			return obj is Size && Equals((Size)obj);
		}
		public override int GetHashCode() {
			return _Width.GetHashCode() ^ (_Height.GetHashCode() << 1);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", _Width, _Height);
		}
	}
}
