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
    Conditional,
    // The names the linked-identifier engine (116) gives the same kinds.
    Normal = Identifier, General = Identifier, Regular = Identifier,
    TypeAware = Type,
    /// <summary>An identifier link, the default kind.</summary>
    Default = Identifier,
    /// <summary>A reference of the element at the caret, which the user steps through: an identifier link, one of the kinds the engine makes.</summary>
    Reference = Identifier,
    // The later linked-identifier engine's (115) names: a reference link of a multi-document container, and a plain one.
    Boundary = Reference, None = Identifier
  }
}
