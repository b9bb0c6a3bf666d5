/*
 * Fans debugger notifications out to a list of listeners and ties the underlying debugger hook to
 * that list. InternalDebuggerProperties bundles the stack frame, process, thread, call-stack
 * enumerator and session, and the same object is handed to every listener for an event.
 * InternalDebuggerManager starts its hook through the derived Start when a listener subscribes,
 * and calls Stop once the last listener leaves. Derived classes raise events through the protected
 * On* methods, which call the listeners in subscription order.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel;
using Microsoft.VisualStudio;
using DevExpress.ZenmeRix.Win32;


namespace DevExpress.CodeRush.Debugger {
  public class InternalDebuggerProperties {
    private IDebugStackFrame2 _StackFrame;
    private IDebugProcess2 _Process;
    private IDebugThread2 _Thread;
    private IEnumDebugFrameInfo2 _CallStack;
    private IDebugSession3 _Session;
    public InternalDebuggerProperties(IDebugStackFrame2 stackFrame, IDebugProcess2 process, IDebugThread2 thread, IEnumDebugFrameInfo2 callStack, IDebugSession3 session) {
      _Session = session;
      _StackFrame = stackFrame;
      _Process = process;
      _Thread = thread;
      _CallStack = callStack;
    }

    public IDebugStackFrame2 StackFrame { get { return _StackFrame; } }

    public IDebugProcess2 Process { get { return _Process; } }

    public IDebugThread2 Thread { get { return _Thread; } }

    public IEnumDebugFrameInfo2 CallStack { get { return _CallStack; } }

    public IDebugSession3 Session { get { return _Session; } }
  }

  public abstract class InternalDebuggerManager {
    private bool _Started;
    /// <summary>
    /// The list is created lazily, so null means no listener has been added yet or the last one has
    /// left.
    /// </summary>
    private List<IInternalDebuggerEventListener> _Listeners;
    protected abstract bool Start();
    protected abstract bool Stop();
    public abstract bool IsInternalDebugger();
    /// <summary>
    /// Kept for older callers; the debugger argument is ignored and the call only subscribes.
    /// </summary>
    [Obsolete("Use Subscribe(IInternalDebuggerEventListener listener) instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Start(IVsDebugger debugger, IInternalDebuggerEventListener listener) {
      Subscribe(listener);
    }
    /// <summary>
    /// Stops the hook but leaves the listener list and the Started flag as they are.
    /// </summary>
    public void Dispose() {
      Stop();
    }

    /// <summary>
    /// Null listeners are ignored and a duplicate is added once. Start is tried whenever the
    /// manager is not started, and its result becomes Started, so a Start that returns false is
    /// tried again on the next Subscribe.
    /// </summary>
    public void Subscribe(IInternalDebuggerEventListener listener) {
      if (listener == null)
        return;

      if (_Listeners == null)
        _Listeners = new List<IInternalDebuggerEventListener>();

      if (!_Listeners.Contains(listener))
        _Listeners.Add(listener);

      if (!Started)
        _Started = Start();
    }

    /// <summary>
    /// Removing an unknown listener changes nothing. The list is dropped and Stop is called only
    /// when the manager is started and the list becomes empty; Stop's result is stored as the new
    /// Started value.
    /// </summary>
    public void Unsubscribe(IInternalDebuggerEventListener listener) {

      if (listener == null || _Listeners == null)
        return;

      _Listeners.Remove(listener);
      if (!Started || _Listeners.Count > 0)
        return;
      
      _Listeners = null;
      _Started = Stop();
    }

    /// <summary>
    /// Returns 0 when there are no listeners. The first result that HResult.Failed treats as a
    /// failure is returned at once, so later listeners do not hear of that event; the other On*
    /// methods follow the same rule.
    /// </summary>
    protected int OnCurrentFrameChange(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      foreach (IInternalDebuggerEventListener listener in _Listeners) {
        int hRes = listener.OnCurrentFrameChange(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    protected int OnCurrentStatementChange(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      foreach (IInternalDebuggerEventListener listener in _Listeners) {
        int hRes = listener.OnCurrentStatementChange(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    protected int OnCurrentThreadChange(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      foreach (IInternalDebuggerEventListener listener in _Listeners) {
        int hRes = listener.OnCurrentThreadChange(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    protected int OnSessionCreate(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      foreach (IInternalDebuggerEventListener listener in _Listeners) {
        int hRes = listener.OnSessionCreate(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    protected int OnSessionDestroy(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      // Iterates over a copy so a listener can unsubscribe while it handles session destruction
      // without the enumerator throwing for a modified list.
      foreach (IInternalDebuggerEventListener listener in _Listeners.ToArray()) {
        int hRes = listener.OnSessionDestroy(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    protected int OnSetNextStatement(InternalDebuggerProperties properties) {
      if (_Listeners == null)
        return 0;
      foreach (IInternalDebuggerEventListener listener in _Listeners) {
        int hRes = listener.OnSetNextStatement(properties);
        if (HResult.Failed(hRes))
          return hRes;
      }
      return 0;
    }

    public bool Started { get { return _Started; } }
  }
}
