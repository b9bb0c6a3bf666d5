namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Never is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkSelection {
    Never,
    Always,
    Smart
  }
}
