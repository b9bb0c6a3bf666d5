namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the type of project.
  /// </summary>
  public enum ProjectType {
    /// <summary>
    /// Values follow declaration order, so Unmodeled is 4 and CPlusPlus is 9.
    /// </summary>
    Unknown,
    Miscellaneous,
    Solution,
    SolutionItems,

    Unmodeled,
    CSharp,
    Basic,
    VSA,
    VJSharp,
    CPlusPlus,
  }
}
