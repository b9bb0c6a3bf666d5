using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.DebugVisualizer.Core;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	public class VisualInfoEventArgs: EventArgs {
		ElementVisualInfo[] visuals;
		/// <summary>
		/// A null input is stored as an empty array.
		/// </summary>
		public void SetValues(IEnumerable<ElementVisualInfo> visuals) {
			this.visuals = (visuals ?? Enumerable.Empty<ElementVisualInfo>()).ToArray();
		}
		public virtual IEnumerable<ElementVisualInfo> Visuals => visuals;
		/// <summary>
		/// The value is true when no values were set or none is present.
		/// </summary>
		public bool IsEmpty => visuals == null || visuals.Length == 0;
	}
}
