namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the position of a text flow provided to a text-based code action.
  /// </summary>
  public enum TextPosition {
    /// <summary>
    /// Indicates the text flows above the selection or the line where the selection takes place.
    /// </summary>
    Above,
    /// <summary>
    /// Indicates the text flows below the selection or the line where the selection takes place.
    /// </summary>
    Below,
    /// <summary>
    /// Indicates the text flows through the selection or the line where the selection takes place.
    /// </summary>
    Through
  }
}
