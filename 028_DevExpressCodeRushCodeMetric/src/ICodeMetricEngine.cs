namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>The engine that shows the active metric of each member of the open documents (exported to the composition).</summary>
	public interface ICodeMetricEngine {
	}
}
