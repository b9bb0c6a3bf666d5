namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the location of a text flow provided to a text-based code action.
  /// </summary>
  public enum TextPlacement {
    /// <summary>
    /// Indicates the text flow is located before the start of a view or before the line where the selection starts in the selected view.
    /// </summary>
    BeforeStart,
    /// <summary>
    /// Indicates the text flow is located at the start of a view or line where the selection starts in the selected view.
    /// </summary>
    Start,
    /// <summary>
    /// Indicates the text flow is located after the start of a view or after the line where the selection starts in the selected view.
    /// </summary>
    AfterStart,
    /// <summary>
    /// Indicates the text flow is located near the middle of a view or somewhere between the start and the end of a view or selection in the selected view.
    /// </summary>
    Middle,
    /// <summary>
    /// Indicates the text flow is located before the end of a view or before the line where the selection ends in the selected view.
    /// </summary>
    BeforeEnd,
    /// <summary>
    /// Indicates the text flow is located at the end of a view or line where the selection ends in the selected view.
    /// </summary>
    End,
    /// <summary>
    /// Indicates the text flow is located after the end of a view or after the line where the selection ends in the selected view.
    /// </summary>
    AfterEnd
  }
}
