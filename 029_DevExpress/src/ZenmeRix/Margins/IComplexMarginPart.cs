/*
 * A margin part: name, visual and size, converting points between screen and client coordinates.
 */
using System.Drawing;

namespace DevExpress.ZenmeRix.Margins {
  public interface IComplexMarginPart {
    string Name { get; }
    object Visual { get; }
    Size Size { get; }
    Point ToScreenPoint(Point p);
    Point ToClientPoint(Point p);
  }
}
