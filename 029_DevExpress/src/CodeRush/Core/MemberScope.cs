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
    Unknown
  }
}
