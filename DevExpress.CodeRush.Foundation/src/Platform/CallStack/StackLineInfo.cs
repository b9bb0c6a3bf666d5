namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>
	/// A frame of a call stack: its method (as "Type.Method(parameters)") and its source location where the stack gives
	/// one; a line that is no frame keeps its text as StaticInfo.
	/// </summary>
	public class StackLineInfo {
		public string Method { get; set; }
		public string FileName { get; set; }
		public int? LineNumber { get; set; }
		public string StaticInfo { get; set; }
	}
}
