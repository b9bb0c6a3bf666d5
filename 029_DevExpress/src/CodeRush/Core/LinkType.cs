namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Identifier is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkType{
    Identifier,
    Type,
    Text,
    Tag,
    // The names the linked-identifier engine (116) gives the same kinds.
    Normal = Identifier, General = Identifier, Regular = Identifier,
    TypeAware = Type
  }
}
