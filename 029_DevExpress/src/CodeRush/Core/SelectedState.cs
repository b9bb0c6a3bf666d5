namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the state of a selection.
  /// </summary>
  public enum SelectedState {
    /// <summary>
    /// No text is selected in the view.
    /// </summary>
    NoSelection,

    /// <summary>
    /// Selection starts and ends on one line in the view.
    /// </summary>
    LineFragment,

    /// <summary>
    /// Selection ends and starts at the edges of the same line in the view.
    /// </summary>
    WholeLine,

    /// <summary>
    /// Selection starts and ends on different lines of the view.
    /// </summary>
    MultipleLines,

    // The names the contexts plug-in (106) gives the states.
    None = NoSelection,
    Partial = LineFragment,
    WholeLines = WholeLine,
    MultiLine = MultipleLines,
    /// <summary>A box (column) selection, which the later linked-identifier engine (115) leaves alone.</summary>
    Column,
  }
}
