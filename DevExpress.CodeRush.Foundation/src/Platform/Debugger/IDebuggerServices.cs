using System;
using DevExpress.CodeRush.Platform.CallStack;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// The IDE's debugger as the engine sees it: its mode and the changes of it, the call stack of the current
	/// statement, the engine of its language, and the steps.
	/// </summary>
	public interface IDebuggerServices {
		event EventHandler DebuggerStarted;
		event EventHandler DebuggerStopped;
		event EventHandler DebuggerEnteredBreakMode;
		event EventHandler DebuggerEnteredRunMode;
		event EventHandler DebuggerEnteredDesignMode;
		IDebuggerEngineInfo CurrentDebuggerEngineInfo { get; }
		bool InRunMode { get; }
		bool InBreakMode { get; }
		bool InDesignMode { get; }
		uint? ActiveThreadID { get; }
		ICallStack CurrentCallStack { get; }
		IProgram CurrentProgram { get; }
		bool ShowDataTip(string expressionCode, double x, double y);
		void Continue();
		void StepOver();
		void StepInto();
		void StepInto(ICodePath codePath);
		void StepOut();
		void RunToCursor();
	}
}
