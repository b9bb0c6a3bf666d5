namespace DevExpress.CodeRush.Core {
  public enum MetricType {
    None,
    RedundancyIndex,
    InefficiencyIndex,
    /// <summary>
    /// QualityDebt is set explicitly to 4, which leaves the value 3 unused.
    /// </summary>
    QualityDebt = 4
  }
}
