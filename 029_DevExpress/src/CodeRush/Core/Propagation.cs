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
    /// <summary>Links that propagate within their file, as a linked identifier's link does (the replacement engine's, 129, links).</summary>
    File = Always,
    /// <summary>Links that propagate across the entire file and are broken when the replacement ends.</summary>
    EntireFile = 6,
    /// <summary>The same as Always: the link sends its text to the others and takes theirs, and older links in its range are broken.</summary>
    Off = Always,
    /// <summary>The links of a multi-file (library-wide) change: they always propagate.</summary>
    Library = Always,
    // The names the linked-identifier engine (116) gives the same values.
    /// <summary>A link that sends its text to the others and takes theirs.</summary>
    None = Always, Normal = Always, Automatic = Always, Default = Always, Text = Always, DestinationOnly = Always,
    Multifile = Always,
    /// <summary>A link that takes the others' text only until it is first visited.</summary>
    NotYetTouched = Weak, All = Weak,
    /// <summary>A link that neither sends nor takes text: a focused navigation link, a navigation field.</summary>
    NavLinkFocused = Never, NavField = Never, NavigateOnly = Never,
    // The later linked-identifier engine's (115) names: a link that takes the others' text (WeakReceiver) and one that
    // sends its own until it is first visited (WeakSender); a navigation field's, which propagates nothing (OnNewLine).
    WeakReceiver = Weak, WeakSender = 7, OnNewLine = Never,
    // introduce parameter object's links: the new type's name and its members, each taking the others' text
    Format = Always, Aggregate = Always,
    /// <summary>Property to method's links of the new methods' names over all the files it changes: they always propagate.</summary>
    WholeBlock = Always,
    /// <summary>Method to property's links of the new property's name over the project's files it changes: they always propagate.</summary>
    Project = Always, IntercodeUserSymbol = Always
  }
}
