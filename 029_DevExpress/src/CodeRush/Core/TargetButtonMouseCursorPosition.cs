namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// None comes first, so the default is no target position.
  /// </summary>
  public enum TargetButtonMouseCursorPosition {
    None,
    NextIssue,
    PrevDuplication,
    NextDuplication
  }
}
