/*
 * Connects the Visual Studio shell debugger's internal event interface to the base
 * InternalDebuggerManager. Start casts the shell debugger to IDebuggerInternal and registers this
 * object as its event sink, and Stop unregisters it. While registered, frame, statement, thread,
 * set-next-statement and session create/destroy events are passed to base overloads as an
 * InternalDebuggerProperties snapshot. A COMException while reading debugger state is logged, and
 * the event then returns 0.
 */
using DevExpress.CodeRush.Debugger;
using DevExpress.CodeRush.Diagnostics.Interop;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Debugger.Interop.Internal;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Debugger {
	public class InternalDebuggerManager14 : InternalDebuggerManager, IDebuggerInternalEvents {
		/// <summary>
		/// Set while OnSessionDestroy passes the event to the base handler, so a session-destroy
		/// notification raised again during that call returns 0 at once. The finally block clears
		/// it even when an exception escapes.
		/// </summary>
		private bool sessionDestroyGuard;
		/// <summary>
		/// Null whenever the manager is not attached. Every forwarding handler checks it first, and
		/// IsInternalDebugger reports on it.
		/// </summary>
		private IDebuggerInternal _Debugger;

		public override bool IsInternalDebugger() {
			return _Debugger != null;
		}
		/// <summary>
		/// Returns true without registering again when the base reports Started. Otherwise it
		/// succeeds only if the shell debugger implements IDebuggerInternal, and it logs an error
		/// when it does not.
		/// </summary>
		protected override bool Start() {
			if (Started)
				return true;
			_Debugger = VisualStudioServices.VsShellDebugger as IDebuggerInternal ;
			if (_Debugger != null)
				_Debugger.RegisterInternalEventSink(this);
			else
				DevExpress.CodeRush.Diagnostics.Interop.Log.SendError("InternalDebuggerManager14: Could not attach to IDebuggerInternal instance.");
			return _Debugger != null;
		}
		/// <summary>
		/// Unregisters the sink and drops the reference, so a second call does nothing. The result
		/// is false whether or not a debugger was attached.
		/// </summary>
		protected override bool Stop() {
			if (_Debugger != null) {
				_Debugger.UnregisterInternalEventSink(this);
				_Debugger = null;
			}
			return false;
		}
		#region IDebuggerInternalEvents Members
		public int OnCurrentFrameChange() {
			if (_Debugger != null)
				try {
					// Takes a snapshot of the current frame, thread, stack and session at the
					// moment of the event, with null as the second argument, and returns the base
					// handler's result.
					return OnCurrentFrameChange(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, _Debugger.CurrentSession));
				} catch (COMException e) {
					Log.SendException(e);
				}
			return 0;
		}
		/// <summary>
		/// Events this manager does not pass on just return 0 (S_OK).
		/// </summary>
		public int OnCurrentProcessChange() {
			return 0;
		}
		public int OnCurrentProgramChange() {
			return 0;
		}
		public int OnCurrentStatementChange() {
			if (_Debugger != null)
				try {
					return OnCurrentStatementChange(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, _Debugger.CurrentSession));
				} catch (COMException e) {
					Log.SendException(e);
				}
			return 0;
		}
		public int OnCurrentThreadChange() {
			if (_Debugger != null)
				try {
					return OnCurrentThreadChange(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, _Debugger.CurrentSession));
				} catch (COMException e) {
					Log.SendException(e);
				}
			return 0;
		}
		public int OnEnterRunMode() {
			return 0;
		}
		public int OnModeChange(uint NewDebugMode) {
			return 0;
		}
		public int OnProcessCreate(Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 pProcess) {
			return 0;
		}
		public int OnProcessDeregister(Microsoft.VisualStudio.Debugger.Interop.IDebugCoreServer2 pServer, Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 pProcess) {
			return 0;
		}
		public int OnProcessDestroy(Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 pProcess) {
			return 0;
		}
		public int OnProcessRegister(Microsoft.VisualStudio.Debugger.Interop.IDebugCoreServer2 pServer, Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 pProcess) {
			return 0;
		}
		public int OnSessionCreate(IDebugSession2 pSession) {
			if (_Debugger != null)
				try {
					// Uses the session passed in rather than CurrentSession. If that session does
					// not implement IDebugSession3, the as-cast passes null in its place.
					return OnSessionCreate(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, pSession as IDebugSession3));
				} catch (COMException e) {
					Log.SendException(e);
				}
			return 0;
		}
		public int OnSessionDestroy(Microsoft.VisualStudio.Debugger.Interop.IDebugSession2 pSession) {
			if (sessionDestroyGuard)
				return 0;
			try {
				sessionDestroyGuard = true;
				if (_Debugger != null) {
					return OnSessionDestroy(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, pSession as IDebugSession3));
				}
			} 
			catch (COMException e) { 
				Log.SendException(e);
			}
			finally {
				sessionDestroyGuard = false;
			}
			return 0;
		}
		public int OnSetNextStatement() {
			if (_Debugger != null)
				try {
					return OnSetNextStatement(new InternalDebuggerProperties(_Debugger.CurrentStackFrame, null, _Debugger.CurrentThread, _Debugger.CurrentStack, _Debugger.CurrentSession));
				} catch (COMException e) {
					Log.SendException(e);
				}
			return 0;
		}
		public int OnShellModeChange(uint NewShellMode) {
			return 0;
		}
		public int OnThreadCreate(Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 pThread) {
			return 0;
		}
		public int OnThreadDestroy(Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 pThread) {
			return 0;
		}
		public int OnTimeContextChange() {
			return 0;
		}
		#endregion
	}
}
