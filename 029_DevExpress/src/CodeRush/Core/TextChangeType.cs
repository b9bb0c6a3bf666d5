namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the type of change.
  /// </summary>
  public enum TextChangeType {
    /// <summary>
    /// Indicates the document is loaded, or that nothing has changed.
    /// </summary>
    None,
    /// <summary>
    /// Indicates text was removed.
    /// </summary>
    Deletion,
    /// <summary>
    /// Indicates text was inserted.
    /// </summary>
    Insertion,
    /// <summary>
    /// Indicates text was removed, then replaced.
    /// </summary>
    Replacement,
    /// <summary>
    /// The same as Replacement.
    /// </summary>
    Replace = Replacement
  }
}
