namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// None comes first, so the default is no target position.
  /// </summary>
  public enum TargetButtonMouseCursorPosition {
    None,
    NextIssue,
    PrevDuplication,
    NextDuplication,
    // The cursor at the target's left top corner (the duplicate-code window's hint).
    LeftTop
  }
}
