using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// A field in a document's text, held between two edit points so it follows the edits made
  /// around it.
  /// </summary>
  public class TextField {
    readonly EditPoint _Start;
    readonly EditPoint _End;

    public TextField(EditPoint start, EditPoint end) {
      _Start = start;
      _End = end;
    }

    public EditPoint Start { get { return _Start; } }
    public EditPoint End { get { return _End; } }
    public TextDocument TextDocument { get { return _Start == null ? null : _Start.TextDocument; } }
    /// <summary>
    /// The field's range now (one-based, as the edit points give it).
    /// </summary>
    public SourceRange Range {
      get { return new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset); }
    }
    /// <summary>
    /// The text between the field's ends.
    /// </summary>
    public string Text {
      get {
        TextDocument document = TextDocument;
        if (document == null)
          return string.Empty;
        SourceRange range = Range;
        return document.GetText(range.Start, range.End);
      }
    }
    /// <summary>
    /// The hint shown for the field; null when none was given.
    /// </summary>
    public string Description { get; set; }
    public bool Contains(SourcePoint point) {
      return Range.Contains(point);
    }
  }
}
