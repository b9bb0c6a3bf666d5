/*
 * Which edge is nearest, top or bottom; Unknown is the zero default.
 */
namespace DevExpress.CodeRush.Core {

  public enum NearestEdge {
    Unknown,
    Top,
    Bottom
  }
}
