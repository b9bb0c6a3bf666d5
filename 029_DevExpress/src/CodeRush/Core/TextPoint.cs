using EnvDTE;
namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// A callback for line changes, given start and end TextPoints and LineChangedHints flags, which
  /// may be combined.
  /// </summary>
  public delegate void LineChangedHandler(TextPoint startPoint, TextPoint endPoint, LineChangedHints hint);
}
