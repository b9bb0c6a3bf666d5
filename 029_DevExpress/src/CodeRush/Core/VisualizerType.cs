namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Each member adds to the previous one: first a progress bar, then abort.
  /// </summary>
  public enum VisualizerType {
    Simple,
    WithProgressBar,
    WithProgressBarAndAbort,
    OverlappedDialogAnimation,
    // the rename's name for the overlapped dialog's animation
    Animation = OverlappedDialogAnimation,
    // Progress shown in the IDE's status bar (the code cleanup's undo).
    StatusBar,
    // Progress shown in the unit-test runner's tool window (018's test search).
    ToolWindow,
    // The References window's (019) search: progress with an abort, WithProgressBarAndAbort.
    ReferenceSearch = WithProgressBarAndAbort
  }
}
