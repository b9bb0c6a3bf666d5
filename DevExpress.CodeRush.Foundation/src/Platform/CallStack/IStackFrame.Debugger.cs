using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.Platform.CallStack {
	public partial interface IStackFrame {
		/// <summary>The debugger engine of the frame's language (its rules for the frame's expressions).</summary>
		IDebuggerEngineInfo VsDebugger { get; }
	}
}
