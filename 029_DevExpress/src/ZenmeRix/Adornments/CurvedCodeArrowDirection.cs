namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Forward comes first, so it is the default direction.
  /// </summary>
  public enum CurvedCodeArrowDirection {
    Forward,
    Backward
  }
}
