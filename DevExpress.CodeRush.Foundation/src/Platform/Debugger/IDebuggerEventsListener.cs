using System;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>The debugger's events: a break at a new statement, leaving break mode, messages and exceptions.</summary>
	public interface IDebuggerEventsListener {
		event EventHandler ExitBreakMode;
		event EventHandler ProcessContinue;
		event EventHandler SessionDestroyed;
		event EventHandler<DebuggerStatementChangedEventArgs> CurrentStatementChanged;
		event EventHandler<DebuggerMessageEventArgs> DebuggerMessage;
		event EventHandler<DebuggerExceptionEventArgs> DebuggerException;
	}
}
