namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Forward comes first, so it is the default direction.
  /// </summary>
  public enum CurvedCodeArrowDirection {
    Forward,
    Backward,
    // from the range's start down to its end (widen scope's arrow from the new place to the declaration)
    Down = Forward,
    // move declaration near reference's arrow to the reference, and move initialization to declaration's, from
    // the assignment up to the declaration (its head at the range's start)
    Right = Forward, North_Sw = Backward
  }
}
