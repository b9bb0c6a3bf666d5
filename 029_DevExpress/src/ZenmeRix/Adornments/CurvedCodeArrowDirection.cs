namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Forward comes first, so it is the default direction.
  /// </summary>
  public enum CurvedCodeArrowDirection {
    Forward,
    Backward,
    // from the range's start down to its end (widen scope's arrow from the new place to the declaration)
    Down = Forward
  }
}
