/*
 * Treats a safe geometry as its own start and end points and rects, while also carrying a
 * preferred and a max geometry whose values are exposed through Preferred- and Max-prefixed
 * properties. The base constructor copies the safe geometry's values in, and the other two are
 * kept as references. Cloning and offsetting both return new composites built from the same three
 * parts, so the safe part and the two extra geometries stay together.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer {
  internal class ExpressionValueElementFrameGeometry : ElementFrameGeometry {
    ElementFrameGeometry _PreferredGeometry;
    ElementFrameGeometry _MaxGeometry;

    public ExpressionValueElementFrameGeometry(ElementFrameGeometry preferredGeometry, ElementFrameGeometry safeGeometry, ElementFrameGeometry maxGeometry)
      : base(safeGeometry.StartPoint, safeGeometry.StartRect, safeGeometry.EndPoint, safeGeometry.EndRect) {
      _PreferredGeometry = preferredGeometry;
      _MaxGeometry = maxGeometry;
    }

    public Rect PreferredBounds { get { return _PreferredGeometry.Bounds; } }

    public Point PreferredEndPoint { get { return _PreferredGeometry.EndPoint; } }

    public Rect PreferredEndRect { get { return _PreferredGeometry.EndRect; } }

    public Point PreferredLocation { get { return _PreferredGeometry.Location; } }

    public Size PreferredSize { get { return _PreferredGeometry.Size; } }

    public Point PreferredStartPoint { get { return _PreferredGeometry.StartPoint; } }

    public Rect PreferredStartRect { get { return _PreferredGeometry.StartRect; } }

    public Rect MaxBounds { get { return _MaxGeometry.Bounds; } }

    public Point MaxEndPoint { get { return _MaxGeometry.EndPoint; } }

    public Rect MaxEndRect { get { return _MaxGeometry.EndRect; } }

    public Point MaxLocation { get { return _MaxGeometry.Location; } }

    public Size MaxSize { get { return _MaxGeometry.Size; } }

    public Point MaxStartPoint { get { return _MaxGeometry.StartPoint; } }

    public Rect MaxStartRect { get { return _MaxGeometry.StartRect; } }

    public override ElementFrameGeometry Clone() {
      // This instance itself serves as the safe geometry, so the clone copies its base values,
      // while the preferred and max geometries are shared by reference rather than cloned.
      return new ExpressionValueElementFrameGeometry(_PreferredGeometry, this, _MaxGeometry);
    }

    /// <summary>
    /// All three parts are shifted by the same x and y, so the composite moves as one unit. For
    /// example, an offset of (5,-2) moves every start point from (10,20) to (15,18).
    /// </summary>
    public override ElementFrameGeometry Offest(double x, double y) {
      var preferredGeometry = _PreferredGeometry.Offest(x, y);
      // Calling base.Offest shifts only this instance's own safe values, producing the safe part
      // of the new composite.
      var safeGeometry = base.Offest(x, y);
      var maxGeometry = _MaxGeometry.Offest(x, y);

      return new ExpressionValueElementFrameGeometry(preferredGeometry, safeGeometry, maxGeometry);
    }
  }
}
