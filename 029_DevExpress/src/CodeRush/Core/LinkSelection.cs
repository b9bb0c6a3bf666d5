namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Never is 0, which is the default value of this enum.
  /// </summary>
  public enum LinkSelection {
    Never,
    Always,
    Smart,
    /// <summary>The same as Never: the link is not selected.</summary>
    None = Never,
    /// <summary>The same as Always: the whole link is selected.</summary>
    EntireRange = Always,
    /// <summary>The same as Smart: the caret's place decides.</summary>
    FocusCursor = Smart
  }
}
