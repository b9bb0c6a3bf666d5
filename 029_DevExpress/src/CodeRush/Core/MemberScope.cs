namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Stored as a byte. Default is 0, and MatchParentScope is 6.
  /// </summary>
  public enum MemberScope : byte {
    Default,
    Private,
    Family,
    Assembly,
    FamilyOrAssembly,
    Public,
    MatchParentScope,
    // The name 103 gives it.
    Parent = MatchParentScope,
    // The names 103's scope options give the others.
    None = Default,
    Protected = Family,
    Internal = Assembly,
    ProtectedInternal = FamilyOrAssembly,
    Unknown
  }
}
