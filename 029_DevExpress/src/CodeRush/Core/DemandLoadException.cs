using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Thrown when loading the package that should hold a demand-loaded item (an action, text
	/// command, tool window or type) did not register it.
	/// </summary>
	public class DemandLoadException : Exception {
		public DemandLoadException(string message)
			: base(message) {
		}
	}
}
