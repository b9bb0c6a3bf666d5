using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IElementFrameWithRange {
    SourceRange Range { get; }
    bool NeedChecksInView { get; set; }
  }
  /// <summary>
  /// A frame that is tied to a text view and a range.
  /// </summary>
  public interface IViewElementFrame : IElementFrame {
    CodeRush.Core.TextView TextView { get; }
    SourceRange Range { get; }
  }
  /// <summary>
  /// Where an element frame lies in its view: the rectangle of the first and last character it
  /// covers, a point inside each, and the offset that takes the view's own coordinates to the
  /// coordinates of these rectangles.
  /// </summary>
  public class ElementFrameGeometry {
    Point _StartPoint;
    Rect _StartRect;
    Point _EndPoint;
    Rect _EndRect;
    Point _Offset;

    public ElementFrameGeometry(Point startPoint, Rect startRect, Point endPoint, Rect endRect) {
      _StartPoint = startPoint;
      _StartRect = startRect;
      _EndPoint = endPoint;
      _EndRect = endRect;
      _Offset = Point.Zero;
    }

    /// <summary>
    /// A new geometry at the origin with no size, the result of a frame that has no place.
    /// </summary>
    public static ElementFrameGeometry Zero {
      get { return new ElementFrameGeometry(Point.Zero, Rect.Zero, Point.Zero, Rect.Zero); }
    }

    public virtual ElementFrameGeometry Clone() {
      ElementFrameGeometry result = new ElementFrameGeometry(_StartPoint, _StartRect, _EndPoint, _EndRect);
      result._Offset = _Offset;
      return result;
    }

    /// <summary>
    /// The same geometry moved by x and y; the offset is kept.
    /// </summary>
    public virtual ElementFrameGeometry Offest(double x, double y) {
      ElementFrameGeometry result = new ElementFrameGeometry(_StartPoint.Offset(x, y), _StartRect.Offset(x, y), _EndPoint.Offset(x, y), _EndRect.Offset(x, y));
      result._Offset = _Offset;
      return result;
    }
    public ElementFrameGeometry Offest(Point delta) {
      return Offest(delta.X, delta.Y);
    }

    /// <summary>
    /// The geometry relative to its own location, as a visual object placed at that location
    /// draws it.
    /// </summary>
    public ElementFrameGeometry ToLocation() {
      Point location = Location;
      return Offest(-location.X, -location.Y);
    }

    /// <summary>
    /// How far the geometry's coordinates must still move so that the given origin (the view's top
    /// left corner) becomes (0, 0), on top of the present offset.
    /// </summary>
    public Point CalcOffset(Point origin) {
      return new Point(origin.X + _Offset.X, origin.Y + _Offset.Y);
    }

    public bool IntersectsWith(ElementFrameGeometry geometry) {
      if (geometry == null)
        return false;
      return Bounds.IntersectsWith(geometry.Bounds);
    }

    public Point StartPoint {
      get { return _StartPoint; }
    }
    public Rect StartRect {
      get { return _StartRect; }
    }
    public Point EndPoint {
      get { return _EndPoint; }
    }
    public Rect EndRect {
      get { return _EndRect; }
    }
    /// <summary>
    /// The smallest rectangle holding both character rectangles.
    /// </summary>
    public Rect Bounds {
      get { return _StartRect.Combine(_EndRect); }
    }
    public Point Location {
      get { return Bounds.Location; }
    }
    public Size Size {
      get { return Bounds.Size; }
    }
    public Point Offset {
      get { return _Offset; }
      set { _Offset = value; }
    }

    public override bool Equals(object obj) {
      ElementFrameGeometry other = obj as ElementFrameGeometry;
      if (ReferenceEquals(other, null))
        return false;
      return _StartPoint == other._StartPoint && _StartRect == other._StartRect && _EndPoint == other._EndPoint && _EndRect == other._EndRect && _Offset == other._Offset;
    }
    public override int GetHashCode() {
      return _StartRect.GetHashCode() ^ (_EndRect.GetHashCode() << 1);
    }
    public static bool operator ==(ElementFrameGeometry geometry1, ElementFrameGeometry geometry2) {
      if (ReferenceEquals(geometry1, null))
        return ReferenceEquals(geometry2, null);
      return geometry1.Equals(geometry2);
    }
    public static bool operator !=(ElementFrameGeometry geometry1, ElementFrameGeometry geometry2) {
      return !(geometry1 == geometry2);
    }
  }
}
