using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IElementFrameWithRange {
    SourceRange Range { get; }
    bool NeedChecksInView { get; set; }
  }
  /// <summary>
  /// A frame that is tied to a text view and a range.
  /// </summary>
  public interface IViewElementFrame : IElementFrame {
    CodeRush.Core.TextView TextView { get; }
    SourceRange Range { get; }
  }
}
