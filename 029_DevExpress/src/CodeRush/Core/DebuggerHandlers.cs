/*
 * Declares six debugger callbacks, each taking one arguments object. The design-mode and run-mode
 * handlers share one arguments type, and both exception handlers share another.
 */
namespace DevExpress.CodeRush.Core {
	#region Debugger Event Handlers
	public delegate void DebuggerContextChangedHandler(DebuggerContextChangedEventArgs ea);
	public delegate void DebuggerEnterBreakModeHandler(DebuggerEnterBreakModeEventArgs ea);
	public delegate void DebuggerEnterDesignModeHandler(DebuggerEnterModeEventArgs ea);
	public delegate void DebuggerEnterRunModeHandler(DebuggerEnterModeEventArgs ea);
	public delegate void DebuggerExceptionNotHandledHandler(DebuggerExceptionEventArgs ea);
	public delegate void DebuggerExceptionThrownHandler(DebuggerExceptionEventArgs ea);
	#endregion
}
