using System;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Diagnostics {
	/// <summary>The engine's code metrics: the metric the user chose, and a member's value by it or by another.</summary>
	public interface ICodeMetricService {
		event EventHandler<CodeMetricSelectedEventArgs> MetricSelected;
		string ActiveMetric { get; }
		int Calculate(SyntaxNode syntaxNode);
		int Calculate(SyntaxNode syntaxNode, string metricName);
		void SetActiveMetric(string name);
	}
}
