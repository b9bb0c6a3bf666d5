namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default comes first and is the value of an uninitialised field.
  /// </summary>
  public enum SmartTagItemType {
    Default,
    Special,
    /// <summary>The same as Special: an item that runs an action, shown with its own glyph.</summary>
    ActionItem = Special
  }
}
