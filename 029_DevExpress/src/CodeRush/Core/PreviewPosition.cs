namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The numeric values don't follow the declared order: Move is 0, NotHideCode is 1 and NotMove is
  /// 2.
  /// </summary>
  public enum PreviewPosition {
    Move,           //the preview will move behind hint as mouse moves away from the hint controller.
    NotMove = 2,    //the preview will not move at all.
    Force = 3,      //the preview is always moved next to the code it shows.
    NotHideCode = 1 //the preview will move only if the mouse moves away from the hint controller and cursor is over the preview.
  }
}
