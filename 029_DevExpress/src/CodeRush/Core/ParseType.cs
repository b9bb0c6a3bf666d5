namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Full is 0, which is the default value of this enum.
  /// </summary>
  public enum ParseType {
    Full,
    Incremental
  }
}
