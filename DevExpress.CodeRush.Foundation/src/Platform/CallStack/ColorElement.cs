namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>The parts of a call stack line, each shown in its own colour.</summary>
	public enum ColorElement {
		Text,
		Method,
		FileName,
		LineNumber
	}
}
