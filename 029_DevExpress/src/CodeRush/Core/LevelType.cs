namespace DevExpress.CodeRush.Core{ 
  /// <summary>
  /// Describes hierarchy levels.  Used to define the level of granularity on which a command should operate.
  /// </summary>
  public enum LevelType{
    /// <summary>
    /// Members are declared from the narrowest level to the widest, so their numeric values rise
    /// from 0 to 7.
    /// </summary>
    InsideMember, 
    Member, 
    NestedType, 
    Type, 
    File, 
    Reference, 
    Project, 
    Solution,
    // The levels the code-issue worker (019) asks a structure change for: a change whose level
    // can't be told, and one at no level of the hierarchy.
    Unknown,
    None,
  }
}
