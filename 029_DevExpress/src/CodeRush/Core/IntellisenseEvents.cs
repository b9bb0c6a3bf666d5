namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Each delegate takes only its own args type.
  /// </summary>
  public delegate void IntellisenseSessionDismissedEventHandler(IntellisenseSessionDismissedEventArgs ea);
  public delegate void IntellisenseCollectingCompletionsEventHandler(IntellisenseCollectingCompletionsEventArgs ea);
  public delegate void IntellisenseCompletionCommitEventHandler(IntellisenseCompletionCommitEventArgs ea);
}
