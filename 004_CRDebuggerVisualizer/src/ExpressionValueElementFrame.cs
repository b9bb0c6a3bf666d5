/*
 * Bundles three frames, named preferred, safe and max, behind one IElementFrame. CalculateGeometry
 * computes all three geometries and wraps them in one composite geometry. CleanUp is passed on to
 * each of the three, and the safe frame is reported as the base frame.
 */
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer {
  internal class ExpressionValueElementFrame : IElementFrame {
    IElementFrame _PreferredFrame;
    IElementFrame _SafeFrame;
    IElementFrame _MaxFrame;

    public ExpressionValueElementFrame(IElementFrame preferredFrame, IElementFrame safeFrame, IElementFrame maxFrame) {
      _PreferredFrame = preferredFrame;
      _SafeFrame = safeFrame;
      _MaxFrame = maxFrame;
    }

    public ElementFrameGeometry CalculateGeometry() {
      // The safe geometry becomes the composite's own start and end values; the other two are
      // exposed through its Preferred and Max properties.
      return new ExpressionValueElementFrameGeometry(_PreferredFrame.CalculateGeometry(), _SafeFrame.CalculateGeometry(), _MaxFrame.CalculateGeometry());
    }

    public void CleanUp() {
      _PreferredFrame.CleanUp();
      _SafeFrame.CleanUp();
      _MaxFrame.CleanUp();
    }

    public IElementFrame GetBaseFrame() {
      return _SafeFrame;
    }
  }
}
