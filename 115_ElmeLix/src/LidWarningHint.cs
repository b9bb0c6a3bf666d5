/*
 * Replaces the CodeRush linked-identifier hint colors with a red border and pink fill, ignoring
 * the colors passed in.
 */
namespace ElmeLix {
  using CodeRush = DevExpress.CodeRush.Core.CodeRush;

  public class LidWarningHint : DevExpress.CodeRush.Core.LidHint {
    public override System.Drawing.Color GetBorderColor(System.Drawing.Color borderColor) {
      return System.Drawing.Color.Red;
    }

    public override System.Drawing.Color GetFillColor(System.Drawing.Color fillColor) {
      return System.Drawing.Color.Pink;
    }
  }
}
