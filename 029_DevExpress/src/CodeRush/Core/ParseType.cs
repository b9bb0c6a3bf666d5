namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Full is 0, which is the default value of this enum.
  /// </summary>
  public enum ParseType {
    Full,
    Incremental,
    // The name the code-issue workers give a parse of one changed range.
    Partial = Incremental,
    // The names the source tree monitor (019) gives them.
    WholeFile = Full,
    Range = Incremental
  }
}
