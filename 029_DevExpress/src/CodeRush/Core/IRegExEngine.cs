namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Provides programmatic access to aliases of the RegEx parser.
  /// </summary>
  public interface IRegExEngine {
    /// <summary>
    /// Returns aliases for given language with system aliases overiding user alias definition.
    /// </summary>
    /// <param name="language">Language specific aliases.</param>
    AliasCollection GetSystemAliases(string language);

    /// <summary>
    /// Returns aliases for given language with user aliases overiding system alias definition.
    /// </summary>
    AliasCollection GetAliases(string language);
  }
}
