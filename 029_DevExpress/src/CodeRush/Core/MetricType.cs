namespace DevExpress.CodeRush.Core {
  public enum MetricType {
    None,
    RedundancyIndex,
    InefficiencyIndex,
    /// <summary>
    /// QualityDebt is set explicitly to 4, which leaves the value 3 unused.
    /// </summary>
    QualityDebt = 4,
    /// <summary>
    /// The names the code issue providers' designer gives the default metric of a provider: Silver for
    /// the redundancies, Platinum for the code that can be improved.
    /// </summary>
    Silver = RedundancyIndex,
    Platinum = QualityDebt,
    // The counts the issue types' page colours (019's IssueColors).
    CyclomaticComplexity = 5,
    SourceLinesCount,
    MethodsCount,
    ClassesCount,
    /// <summary>The metric of a provider whose issues only inform (162's namespace that does not match its folder).</summary>
    Information
  }
}
