namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Identifier is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkType{
    Identifier,
    Type,
    Text,
    Tag,
    /// <summary>An identifier link, the default kind.</summary>
    Default = Identifier
  }
}
