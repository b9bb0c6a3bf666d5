/*
 * Connects to the Visual Studio shell debugger through its internal interface and passes its
 * frame, statement, thread, session and set-next-statement events to the inherited handlers. Start
 * gets the debugger, registers this object as its event sink and at once reports the session that
 * is already current. Stop unregisters the sink and drops the reference. Each forwarded event
 * builds a new properties object from the debugger's current frame, thread, stack and session, not
 * from the callback arguments. While the debugger reference is null, every callback returns 0
 * without calling the base class.
 */
using Microsoft.VisualStudio.Debugger.Interop.Internal;
using Microsoft.VisualStudio.Debugger.Interop;
using VSLangProj;
using EnvDTE;
using System.ComponentModel.Design;
using System.Windows.Interop;

namespace DevExpress.ZenmeRix.Debugger
{
	public class InternalDebuggerManager12 : DevExpress.CodeRush.Debugger.InternalDebuggerManager, IDebuggerInternalEvents
	{
		IDebuggerInternal _Debugger = null;
		/// <summary>
		/// True while OnSessionDestroy is running, so a nested destroy callback raised during the
		/// base handler returns at once instead of being reported a second time.
		/// </summary>
		bool sessionDestroyGuard = false;
		public override bool IsInternalDebugger()
		{
			return _Debugger != null;
		}
		protected override bool Start()
		{
			if (Started)
				return true;
			// The cast gives null when the shell debugger does not implement IDebuggerInternal,
			// which leaves the manager unattached and makes Start return false.
			_Debugger = Interop.VisualStudioServices.VsShellDebugger as IDebuggerInternal;
			if (_Debugger != null)
			{
				_Debugger.RegisterInternalEventSink(this);
				// The session already running at attach time is reported here by hand; the
				// argument is ignored anyway, because OnSessionCreate reads the debugger's current
				// state.
				OnSessionCreate(_Debugger.CurrentSession);
			}
			else
				DevExpress.CodeRush.Diagnostics.Interop.Log.SendError("InternalDebuggerManager12: Could not attach to IDebuggerInternal instance.");
			return _Debugger != null;
		}
		protected override bool Stop()
		{
			if (_Debugger != null)
			{
				// Unregistering before clearing the field keeps the debugger from calling back
				// into a manager whose reference is gone.
				_Debugger.UnregisterInternalEventSink(this);
				_Debugger = null;
			}
			return false;
		}
		public int OnCurrentFrameChange()
		{
			// Every forwarding handler passes null as the second argument and reads the other
			// values at the moment of the event.
			if (_Debugger != null)
				return base.OnCurrentFrameChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
			return 0;
		}
		/// <summary>
		/// Callbacks with nothing to forward return 0, the COM success code, so the debugger sees
		/// the event as accepted.
		/// </summary>
		public int OnCurrentProcessChange()
		{
			return 0;
		}
		public int OnCurrentProgramChange()
		{
			return 0;
		}
		public int OnCurrentStatementChange()
		{
			if (_Debugger != null)
				return base.OnCurrentStatementChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
			return 0;
		}
		public int OnCurrentThreadChange()
		{
			if (_Debugger != null)
				return base.OnCurrentThreadChange(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
			return 0;
		}
		public int OnEnterRunMode()
		{
			return 0;
		}
		public int OnModeChange(uint NewDebugMode)
		{
			return 0;
		}
		public int OnProcessCreate(IDebugProcess2 pProcess)
		{
			return 0;
		}
		public int OnProcessDeregister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess)
		{
			return 0;
		}
		public int OnProcessDestroy(IDebugProcess2 pProcess)
		{
			return 0;
		}
		public int OnProcessRegister(IDebugCoreServer2 pServer, IDebugProcess2 pProcess)
		{
			return 0;
		}
		public int OnSessionCreate(IDebugSession2 pSession)
		{
			if (_Debugger != null)
				return base.OnSessionCreate(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
			return 0;
		}
		public int OnSessionDestroy(IDebugSession2 pSession)
		{
			if (sessionDestroyGuard)
				return 0;
			try
			{
				// Set inside the try so that the finally clears it on every exit, including an
				// exception thrown by the base handler; otherwise all later destroy events would
				// be swallowed.
				sessionDestroyGuard = true;
				if (_Debugger != null)
					return base.OnSessionDestroy(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
				return 0;
			}
			finally
			{
				sessionDestroyGuard = false;
			}
		}
		public int OnSetNextStatement()
		{
			if (_Debugger != null)
				return base.OnSetNextStatement(new DevExpress.CodeRush.Debugger.InternalDebuggerProperties(this._Debugger.CurrentStackFrame, null, this._Debugger.CurrentThread, this._Debugger.CurrentStack, this._Debugger.CurrentSession));
			return 0;
		}
		public int OnShellModeChange(uint NewShellMode)
		{
			return 0;
		}
		public int OnThreadCreate(IDebugThread2 pThread)
		{
			return 0;
		}
		public int OnThreadDestroy(IDebugThread2 pThread)
		{
			return 0;
		}
		public int OnTimeContextChange()
		{
			return 0;
		}
	}
}
