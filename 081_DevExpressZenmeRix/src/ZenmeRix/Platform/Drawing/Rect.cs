using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// A rectangle of the drawing platform. Rect.Empty is no area at all (it has a negative size and
	/// combines with any rectangle to that rectangle), while a rectangle of zero size at a point,
	/// such as Rect.Zero, is not empty.
	/// </summary>
	public struct Rect : IEquatable<Rect> {
		public static readonly Rect Zero = new Rect(0d, 0d, 0d, 0d);
		public static readonly Rect Empty = CreateEmpty();
		double _X;
		double _Y;
		double _Width;
		double _Height;

		public Rect(double x, double y, double width, double height) {
			_X = x;
			_Y = y;
			_Width = width;
			_Height = height;
		}
		public Rect(Point location, Size size)
			: this(location.X, location.Y, size.Width, size.Height) {
		}
		public Rect(Point p1, Point p2)
			: this(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y)) {
		}
		static Rect CreateEmpty() {
			Rect rect = new Rect();
			rect._X = double.PositiveInfinity;
			rect._Y = double.PositiveInfinity;
			rect._Width = double.NegativeInfinity;
			rect._Height = double.NegativeInfinity;
			return rect;
		}

		public double X {
			get { return _X; }
			set { _X = value; }
		}
		public double Y {
			get { return _Y; }
			set { _Y = value; }
		}
		public double Width {
			get { return _Width; }
			set { _Width = value; }
		}
		public double Height {
			get { return _Height; }
			set { _Height = value; }
		}
		public double Left {
			get { return _X; }
		}
		public double Top {
			get { return _Y; }
		}
		public double Right {
			get { return IsEmpty ? double.NegativeInfinity : _X + _Width; }
		}
		public double Bottom {
			get { return IsEmpty ? double.NegativeInfinity : _Y + _Height; }
		}
		public Point Location {
			get { return new Point(_X, _Y); }
			set {
				_X = value.X;
				_Y = value.Y;
			}
		}
		public Point TopLeft {
			get { return Location; }
		}
		public Point TopRight {
			get { return new Point(Right, _Y); }
		}
		public Point BottomLeft {
			get { return new Point(_X, Bottom); }
		}
		public Point BottomRight {
			get { return new Point(Right, Bottom); }
		}
		public Size Size {
			get { return IsEmpty ? Size.Empty : new Size(_Width, _Height); }
			set {
				_Width = value.Width;
				_Height = value.Height;
			}
		}
		public bool IsEmpty {
			get { return _Width < 0d || _Height < 0d; }
		}

		public bool Contains(double x, double y) {
			if (IsEmpty)
				return false;
			return x >= _X && x <= _X + _Width && y >= _Y && y <= _Y + _Height;
		}
		public bool Contains(Point point) {
			return Contains(point.X, point.Y);
		}
		public bool Contains(Rect rect) {
			if (IsEmpty || rect.IsEmpty)
				return false;
			return rect._X >= _X && rect._Y >= _Y && rect.Right <= Right && rect.Bottom <= Bottom;
		}
		public bool IntersectsWith(Rect rect) {
			if (IsEmpty || rect.IsEmpty)
				return false;
			return rect._X <= Right && rect.Right >= _X && rect._Y <= Bottom && rect.Bottom >= _Y;
		}
		/// <summary>
		/// The common part of both rectangles; Empty when they don't meet.
		/// </summary>
		public Rect Intersect(Rect rect) {
			if (!IntersectsWith(rect))
				return Empty;
			double left = Math.Max(_X, rect._X);
			double top = Math.Max(_Y, rect._Y);
			double right = Math.Min(Right, rect.Right);
			double bottom = Math.Min(Bottom, rect.Bottom);
			return new Rect(left, top, right - left, bottom - top);
		}
		/// <summary>
		/// The smallest rectangle holding both; an empty side gives the other one.
		/// </summary>
		public Rect Combine(Rect rect) {
			if (IsEmpty)
				return rect;
			if (rect.IsEmpty)
				return this;
			double left = Math.Min(_X, rect._X);
			double top = Math.Min(_Y, rect._Y);
			double right = Math.Max(Right, rect.Right);
			double bottom = Math.Max(Bottom, rect.Bottom);
			return new Rect(left, top, right - left, bottom - top);
		}
		public static Rect Union(Rect rect1, Rect rect2) {
			return rect1.Combine(rect2);
		}
		public Rect Offset(double dx, double dy) {
			if (IsEmpty)
				return this;
			return new Rect(_X + dx, _Y + dy, _Width, _Height);
		}
		public Rect Offset(Point delta) {
			return Offset(delta.X, delta.Y);
		}
		/// <summary>
		/// Grows the rectangle in place by the given amount on each side (so its size grows by
		/// twice that); an empty rectangle stays empty.
		/// </summary>
		public void Inflate(double width, double height) {
			if (IsEmpty)
				return;
			_X -= width;
			_Y -= height;
			_Width += width * 2;
			_Height += height * 2;
			if (_Width < 0d || _Height < 0d)
				this = Empty;
		}

		/// <summary>
		/// The rectangle on whole pixels: the location rounded away from zero (-2.3 gives -3, 2.3
		/// gives 3) and the size rounded up.
		/// </summary>
		public Rect Ceiling() {
			if (IsEmpty)
				return this;
			return new Rect(CeilingAwayFromZero(_X), CeilingAwayFromZero(_Y), Math.Ceiling(_Width), Math.Ceiling(_Height));
		}
		static double CeilingAwayFromZero(double value) {
			return value < 0 ? -Math.Ceiling(-value) : Math.Ceiling(value);
		}

		public T ConvertTo<T>() {
			return PlatformEngine.ConvertBack<T>(this);
		}
		public static T ConvertTo<T>(Rect rect) {
			return rect.ConvertTo<T>();
		}
		public static Rect ConvertFrom(object platformRect) {
			return (Rect)PlatformEngine.ConvertFromPlatform(platformRect);
		}

		public static bool operator ==(Rect r1, Rect r2) {
			return r1.Equals(r2);
		}
		public static bool operator !=(Rect r1, Rect r2) {
			return !r1.Equals(r2);
		}
		public bool Equals(Rect other) {
			if (IsEmpty || other.IsEmpty)
				return IsEmpty == other.IsEmpty;
			return _X.Equals(other._X) && _Y.Equals(other._Y) && _Width.Equals(other._Width) && _Height.Equals(other._Height);
		}
		public override bool Equals(object obj) {
			return obj is Rect && Equals((Rect)obj);
		}
		public override int GetHashCode() {
			if (IsEmpty)
				return 0;
			return _X.GetHashCode() ^ (_Y.GetHashCode() << 1) ^ (_Width.GetHashCode() << 2) ^ (_Height.GetHashCode() << 3);
		}
		public override string ToString() {
			if (IsEmpty)
				return "Empty";
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", _X, _Y, _Width, _Height);
		}
	}
}
