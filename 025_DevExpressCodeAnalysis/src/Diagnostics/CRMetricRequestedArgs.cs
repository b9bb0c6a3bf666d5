using System;

namespace DevExpress.CodeAnalysis.Diagnostics {
	/// <summary>The file whose metrics are asked for.</summary>
	public class CRMetricRequestedArgs : EventArgs {
		public CRMetricRequestedArgs(string filePath) {
			FilePath = filePath;
		}
		public string FilePath { get; }
	}
}
