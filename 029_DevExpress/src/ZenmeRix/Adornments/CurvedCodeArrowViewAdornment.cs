using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments.Painters;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Paints the curved arrow of its frame's range: the tail at one end and the head at the other,
  /// as the direction says.
  /// </summary>
  public class CurvedCodeArrowViewAdornment : CodeViewAdornment {
    readonly CurvedCodeArrowDirection _Direction;
    readonly bool _Mirror;

    public CurvedCodeArrowViewAdornment(string feature, IElementFrame binding, CurvedCodeArrowDirection direction, bool mirror)
      : base(feature, binding) {
      _Direction = direction;
      _Mirror = mirror;
    }

    public override void Render(IDrawingSurface context) {
      ViewElementFrameInfo info = GetViewElementFrameInfo();
      if (info == null)
        return;
      SourceRange range = info.Range;
      SourcePoint tail = _Direction == CurvedCodeArrowDirection.Forward ? range.Start : range.End;
      SourcePoint head = _Direction == CurvedCodeArrowDirection.Forward ? range.End : range.Start;
      CurvedCodeArrowAdornmentPainter painter = new CurvedCodeArrowAdornmentPainter(info, tail, head, _Mirror);
      painter.FillColor = FillColorProperty;
      painter.OutlineColor = OutlineColorProperty;
      painter.Render(context);
    }
  }
}
