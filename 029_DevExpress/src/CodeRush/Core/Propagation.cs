namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Always is 0, which is the default value of this enum.
  /// </summary>
  public enum Propagation {
    Always,
    Weak,
    Never,
    Strong,
    // The names the linked-identifier engine (116) gives the same values.
    /// <summary>A link that sends its text to the others and takes theirs.</summary>
    None = Always, Normal = Always, Automatic = Always, Default = Always, Text = Always, DestinationOnly = Always,
    Multifile = Always,
    /// <summary>A link that takes the others' text only until it is first visited.</summary>
    NotYetTouched = Weak, All = Weak,
    /// <summary>A link that neither sends nor takes text: a focused navigation link, a navigation field.</summary>
    NavLinkFocused = Never, NavField = Never, NavigateOnly = Never
  }
}
