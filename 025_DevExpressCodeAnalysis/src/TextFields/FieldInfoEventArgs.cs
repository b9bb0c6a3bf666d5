using System;

namespace DevExpress.CodeAnalysis.TextFields {
	public class FieldInfoEventArgs : EventArgs {
		public FieldInfoEventArgs(FieldInfo fieldInfo) {
			FieldInfo = fieldInfo;
		}
		public FieldInfo FieldInfo { get; }
	}
}
