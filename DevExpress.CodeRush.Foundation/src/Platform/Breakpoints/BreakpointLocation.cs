namespace DevExpress.CodeRush.Platform.Breakpoints {
	/// <summary>Where a breakpoint stands, to find it again (a disabled breakpoint is enabled by its location).</summary>
	public class BreakpointLocation {
		public BreakpointLocation(string file, int fileColumn, int fileLine, int functionColumnOffset, int functionLineOffset, string functionName, BreakpointLocationType type) {
			File = file;
			FileColumn = fileColumn;
			FileLine = fileLine;
			FunctionColumnOffset = functionColumnOffset;
			FunctionLineOffset = functionLineOffset;
			FunctionName = functionName;
			Type = type;
		}
		public string File { get; }
		public int FileColumn { get; }
		public int FileLine { get; }
		public int FunctionColumnOffset { get; }
		public int FunctionLineOffset { get; }
		public string FunctionName { get; }
		public BreakpointLocationType Type { get; }
	}
}
