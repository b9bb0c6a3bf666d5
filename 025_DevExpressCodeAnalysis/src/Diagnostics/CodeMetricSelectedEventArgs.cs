using System;

namespace DevExpress.CodeAnalysis.Diagnostics {
	/// <summary>The name of the metric that became the active one.</summary>
	public class CodeMetricSelectedEventArgs : EventArgs {
		public CodeMetricSelectedEventArgs(string name) {
			Name = name;
		}
		public string Name { get; }
	}
}
