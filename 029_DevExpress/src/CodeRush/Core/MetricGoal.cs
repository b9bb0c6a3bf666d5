namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default is declared last, so its numeric value is 2, not 0.
  /// </summary>
  public enum MetricGoal {
    Types,
    Members,
    Default,
    /// <summary>The metrics window's names: a metric whose goal is left at Default is listed for members and types.</summary>
    Member = Members,
    Type = Types,
    MemberAndType = Default
  }
}
