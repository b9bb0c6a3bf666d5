namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>What holds the metrics of the open documents.</summary>
	public interface IHasMetricsCache {
		CodeMetricCache Cache { get; }
	}
}
