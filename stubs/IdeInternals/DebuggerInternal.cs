// Stand-in for the IDE debugger's internal interface (Microsoft.VisualStudio.Debugger.Interop.Internal),
// which no registry serves: the debugger's current state and its event sink, as the debugger managers
// of 057, 058 and 059 use them. This IDE stand-in runs no debugger, so nothing implements
// IDebuggerInternal here.
using Microsoft.VisualStudio.Debugger.Interop;

namespace Microsoft.VisualStudio.Debugger.Interop.Internal
{
	/// <summary>The debugger's current session, thread, stack and frame, and its event sinks.</summary>
	public interface IDebuggerInternal
	{
		IDebugSession3 CurrentSession { get; }
		IDebugThread2 CurrentThread { get; }
		IEnumDebugFrameInfo2 CurrentStack { get; }
		IDebugStackFrame2 CurrentStackFrame { get; }
		int RegisterInternalEventSink(IDebuggerInternalEvents pEvents);
		int UnregisterInternalEventSink(IDebuggerInternalEvents pEvents);
	}

	/// <summary>What the debugger tells its internal event sinks.</summary>
	public interface IDebuggerInternalEvents
	{
		int OnSessionCreate(IDebugSession2 pSession);
		int OnSessionDestroy(IDebugSession2 pSession);
		int OnProcessRegister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess);
		int OnProcessDeregister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess);
		int OnProcessCreate(IDebugProcess2 pProcess);
		int OnProcessDestroy(IDebugProcess2 pProcess);
		int OnThreadCreate(IDebugThread2 pThread);
		int OnThreadDestroy(IDebugThread2 pThread);
		int OnModeChange(uint NewDebugMode);
		int OnShellModeChange(uint NewShellMode);
		int OnEnterRunMode();
		int OnTimeContextChange();
		int OnCurrentProcessChange();
		int OnCurrentProgramChange();
		int OnCurrentThreadChange();
		int OnCurrentFrameChange();
		int OnCurrentStatementChange();
		int OnSetNextStatement();
	}
}
