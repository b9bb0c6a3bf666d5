namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Identifier is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkType{
    Identifier,
    Type,
    Text,
    Tag,
    /// <summary>A link that only navigates: its text follows no other.</summary>
    Navigation,
    /// <summary>A link whose text follows the others only while the replacement is kept.</summary>
    Conditional
  }
}
