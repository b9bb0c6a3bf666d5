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
    LeftTop,
    // The names the code fix hint (019) gives the buttons to put the cursor on: the next issue's, and the duplicate-code
    // block's next (the right one) and previous (the left one).
    NextIssueButton = NextIssue,
    NextDupCodeButton = NextDuplication,
    PrevDupCodeButton = PrevDuplication,
    Right = NextDuplication,
    Left = PrevDuplication
  }
}
