/*
 * Frame that computes its ElementFrameGeometry, returns a base frame, and cleans up.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IElementFrame {
    ElementFrameGeometry CalculateGeometry();
    IElementFrame GetBaseFrame();
    void CleanUp();
  }
}
