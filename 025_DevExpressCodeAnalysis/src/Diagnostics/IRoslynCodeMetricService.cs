using System;

namespace DevExpress.CodeAnalysis.Diagnostics {
	/// <summary>Tells the metric engine that the metrics of a document are asked for.</summary>
	public interface IRoslynCodeMetricService {
		event EventHandler<CRMetricRequestedArgs> MetricsRequested;
	}
}
