/*
 * Is told the new screen rectangle when the Visual Studio smart tag's position changes.
 */
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core {
  public interface IVSSmartTagListener {
    void VSSmartTagPositionChanged(Rect screenRect);
  }
}
