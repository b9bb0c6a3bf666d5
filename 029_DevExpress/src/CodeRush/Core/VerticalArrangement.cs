/*
 * Top or bottom placement; Top is zero, the default.
 */
namespace DevExpress.CodeRush.Core {
  public enum VerticalArrangement {
    Top,
    Bottom
  }
}
