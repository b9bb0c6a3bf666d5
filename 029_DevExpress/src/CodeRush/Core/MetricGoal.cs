namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default is declared last, so its numeric value is 2, not 0.
  /// </summary>
  public enum MetricGoal {
    Types,
    Members,
    Default
  }
}
