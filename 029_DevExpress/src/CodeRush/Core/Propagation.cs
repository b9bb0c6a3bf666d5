namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Always is 0, which is the default value of this enum.
  /// </summary>
  public enum Propagation {
    Always,
    Weak,
    Never,
    Strong,
    /// <summary>The links of a multi-file (library-wide) change: they always propagate.</summary>
    Library = Always,
    /// <summary>The links don't propagate: as Never.</summary>
    Off = Never
  }
}
