namespace DevExpress.CodeRush.Core.Replacement {
  /// <summary>
  /// Detect comes last; AlwaysInsert is the default.
  /// </summary>
  public enum LineTerminatorOptions {
    AlwaysInsert,
    NeverInsert,
    Detect
  }
}
