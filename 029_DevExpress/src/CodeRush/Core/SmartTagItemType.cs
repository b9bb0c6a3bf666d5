namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default comes first and is the value of an uninitialised field.
  /// </summary>
  public enum SmartTagItemType {
    Default,
    Special
  }
}
