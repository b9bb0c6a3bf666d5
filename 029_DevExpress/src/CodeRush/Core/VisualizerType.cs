namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Each member adds to the previous one: first a progress bar, then abort.
  /// </summary>
  public enum VisualizerType {
    Simple,
    WithProgressBar,
    WithProgressBarAndAbort,
    OverlappedDialogAnimation
  }
}
