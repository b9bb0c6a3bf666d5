using DevExpress.CodeAnalysis.Diagnostics;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>The services the metric engine's cache and its metrics work with.</summary>
	public interface IServiceContainer {
		ICodeMetricService MetricServices { get; }
		ITextDocumentServices TextDocuments { get; }
	}
}
