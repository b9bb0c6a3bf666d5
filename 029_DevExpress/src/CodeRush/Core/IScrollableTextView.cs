namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Optional interface that Decorator providers can implement if they want to be scrollable.
  /// </summary>
  public interface IScrollableTextView {
    /// <summary>
    /// Distances are given in pixels as doubles rather than in lines or columns.
    /// </summary>
    void ScrollVerticallyByPixels(double distanceToScroll);
    void ScrollHorizontallyByPixels(double distanceToScroll);
  }
}
