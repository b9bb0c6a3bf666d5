namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Always is 0, which is the default value of this enum.
  /// </summary>
  public enum Propagation {
    Always,
    Weak,
    Never,
    Strong,
    /// <summary>A link that propagates plainly (a multi-link tag without a propagation of its own).</summary>
    Simple,
    /// <summary>Links that propagate within their file.</summary>
    File,
    /// <summary>Links that propagate across the entire file and are broken when the replacement ends.</summary>
    EntireFile,
    /// <summary>The same as Never: the link propagates nothing, and older links in its range are broken.</summary>
    Off = Never,
    /// <summary>The links of a multi-file (library-wide) change: they always propagate.</summary>
    Library = Always
  }
}
