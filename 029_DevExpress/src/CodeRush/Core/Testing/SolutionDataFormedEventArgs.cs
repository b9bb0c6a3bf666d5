/*
 * Hands formed solution data to handlers, which can add properties to it; Addroperty does nothing
 * when no data was given.
 */
using System;

namespace DevExpress.CodeRush.Core.Testing {
	public class SolutionDataFormedEventArgs : EventArgs {
		SolutionData _Data = null;
		public SolutionDataFormedEventArgs(SolutionData data) {
			_Data = data;
		}
		public SolutionData SolutionData {
			get { return _Data; }
		}
		public void Addroperty(string name, string value) {
			if(_Data == null) return;
			_Data.AddProperty(name, value);
		}
	}
}
