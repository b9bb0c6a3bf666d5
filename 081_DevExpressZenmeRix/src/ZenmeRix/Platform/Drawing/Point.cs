using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// A point of the drawing platform; ConvertTo/ConvertFrom go through the converters that the
	/// running platform (GDI or WPF) registered with PlatformEngine.
	/// </summary>
	public struct Point : IEquatable<Point> {
		public static readonly Point Zero = new Point(0d, 0d);
		public static readonly Point Empty = Zero;
		Coordinate _X;
		Coordinate _Y;
		public Point(double x, double y) {
			_X = x;
			_Y = y;
		}
		public Coordinate X {
			get { return _X; }
			set { _X = value; }
		}
		public Coordinate Y {
			get { return _Y; }
			set { _Y = value; }
		}
		public bool IsZero {
			get { return _X.Value == 0d && _Y.Value == 0d; }
		}
		public bool IsEmpty {
			get { return IsZero; }
		}
		public Point Offset(double dx, double dy) {
			return new Point(_X + dx, _Y + dy);
		}
		public Point Offset(Point delta) {
			return Offset(delta.X, delta.Y);
		}
		public Point MoveDown(double dy) {
			return Offset(0d, dy);
		}
		public Point MoveUp(double dy) {
			return Offset(0d, -dy);
		}
		public Point MoveRight(double dx) {
			return Offset(dx, 0d);
		}
		public Point MoveLeft(double dx) {
			return Offset(-dx, 0d);
		}
		public T ConvertTo<T>() {
			return PlatformEngine.ConvertBack<T>(this);
		}
		public T ConvertBack<T>() {
			return PlatformEngine.ConvertBack<T>(this);
		}
		public static T ConvertTo<T>(Point point) {
			return point.ConvertTo<T>();
		}
		public static Point ConvertFrom(object platformPoint) {
			return (Point)PlatformEngine.ConvertFromPlatform(platformPoint);
		}
		public static bool operator ==(Point p1, Point p2) {
			return p1.Equals(p2);
		}
		public static bool operator !=(Point p1, Point p2) {
			return !p1.Equals(p2);
		}
		public bool Equals(Point other) {
			return _X.Equals(other._X) && _Y.Equals(other._Y);
		}
		public override bool Equals(object obj) {
			return obj is Point && Equals((Point)obj);
		}
		public override int GetHashCode() {
			return _X.GetHashCode() ^ (_Y.GetHashCode() << 1);
		}
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", _X, _Y);
		}
	}
}
