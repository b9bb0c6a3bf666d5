using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments {
  public class CurvedCodeArrowDocAdornment : CodeDocumentAdornment {
    readonly CurvedCodeArrowDirection _Direction;
    readonly bool _Mirror;

    public CurvedCodeArrowDocAdornment(SourceRange range, CurvedCodeArrowDirection direction, bool mirror)
      : base(range) {
      _Direction = direction;
      _Mirror = mirror;
    }

    protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
      return new CurvedCodeArrowViewAdornment(feature, frame, _Direction, _Mirror);
    }
  }
}
