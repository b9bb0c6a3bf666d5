namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Identifier is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkType{
    Identifier,
    Type,
    Text,
    Tag,
    /// <summary>A reference of the element at the caret, which the user steps through.</summary>
    Reference
  }
}
