using System;
using DevExpress.CodeRush.Platform.CallStack;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>The debugger stopped at a statement: the call stack of the thread that stopped.</summary>
	public class DebuggerStatementChangedEventArgs : EventArgs {
		public DebuggerStatementChangedEventArgs(ICallStack callStack, uint threadID) {
			CallStack = callStack;
			ThreadID = threadID;
		}
		public ICallStack CallStack { get; }
		public uint ThreadID { get; }
	}

	/// <summary>A message of the debugged program; a handler may set the debugger's response to it.</summary>
	public class DebuggerMessageEventArgs : EventArgs {
		public DebuggerMessageEventArgs(string message) {
			Message = message;
		}
		public string Message { get; }
		public uint? Result { get; set; }
	}

	/// <summary>An exception was thrown in a thread of the debugged program.</summary>
	public class DebuggerExceptionEventArgs : EventArgs {
		public DebuggerExceptionEventArgs(uint threadID) {
			ThreadID = threadID;
		}
		public uint ThreadID { get; }
	}
}
