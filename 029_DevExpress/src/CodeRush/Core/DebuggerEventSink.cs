/*
 * Relays the IDE debugger's events (context change, entering break, design or run mode, and thrown
 * or unhandled exceptions) as CodeRush events. Start does not subscribe directly but posts
 * BindToDebuggerEvents to the UI thread context, so subscription happens later, on that thread.
 * Stop detaches each handler held in a field and clears it, which makes Stop harmless if binding
 * has not run yet. For break mode and exceptions, listeners may change the action in the event
 * args, and the change is copied back to the IDE's ref argument.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			partial class DebuggerEventSink : VSEventSink {
				/// <summary>
				/// Holds the DebuggerEvents object returned by the IDE; detaching must target the
				/// same object the handlers were added to.
				/// </summary>
				DebuggerEvents m_DebuggerEvents;

				/// <summary>
				/// A null field means that handler is not attached, and Stop checks each one before
				/// detaching, so it works whether or not BindToDebuggerEvents has run.
				/// </summary>
				_dispDebuggerEvents_OnContextChangedEventHandler m_OnContextEventHandler;
				_dispDebuggerEvents_OnEnterBreakModeEventHandler m_OnEnterBreakModeEventHandler;
				_dispDebuggerEvents_OnEnterDesignModeEventHandler m_OnEnterDesignModeEventHandler;
				_dispDebuggerEvents_OnEnterRunModeEventHandler m_OnEnterRunModeEventHandler;
				_dispDebuggerEvents_OnExceptionNotHandledEventHandler m_OnExceptionNotHandledEventHandler;
				_dispDebuggerEvents_OnExceptionThrownEventHandler m_OnExceptionThrownEventHandler;

				protected override void Start() {
					// Post returns before the callback runs, so debugger events raised between
					// Start and the posted binding are not relayed.
					SynchronizationManager.UIThreadContext.Post(BindToDebuggerEvents, null);
					return;
				}
				protected override void Stop() {
					if (m_OnContextEventHandler != null) {
						m_DebuggerEvents.OnContextChanged -= m_OnContextEventHandler;
						m_OnContextEventHandler = null;
					}
					if (m_OnEnterBreakModeEventHandler != null) {
						m_DebuggerEvents.OnEnterBreakMode -= m_OnEnterBreakModeEventHandler;
						m_OnEnterBreakModeEventHandler = null;
					}
					if (m_OnEnterDesignModeEventHandler != null) {
						m_DebuggerEvents.OnEnterDesignMode -= m_OnEnterDesignModeEventHandler;
						m_OnEnterDesignModeEventHandler = null;
					}
					if (m_OnEnterRunModeEventHandler != null) {
						m_DebuggerEvents.OnEnterRunMode -= m_OnEnterRunModeEventHandler;
						m_OnEnterRunModeEventHandler = null;
					}
					if (m_OnExceptionNotHandledEventHandler != null) {
						m_DebuggerEvents.OnExceptionNotHandled -= m_OnExceptionNotHandledEventHandler;
						m_OnExceptionNotHandledEventHandler = null;
					}
					if (m_OnExceptionThrownEventHandler != null) {
						m_DebuggerEvents.OnExceptionThrown -= m_OnExceptionThrownEventHandler;
						m_OnExceptionThrownEventHandler = null;
					}
					m_DebuggerEvents = null;
				}
				protected override string Name { get { return "Debugger"; } }
				/// <summary>
				/// Runs on the UI thread (posted by Start); each handler is kept in its field so Stop can
				/// detach it.
				/// </summary>
				void BindToDebuggerEvents(object state) {
					// Fetched here rather than in Start, so the object is obtained on the UI
					// thread.
					m_DebuggerEvents = CodeRush.ApplicationObject.Events.DebuggerEvents;
					m_OnContextEventHandler = ehOnContextChanged;
					m_DebuggerEvents.OnContextChanged += m_OnContextEventHandler;
					m_OnEnterBreakModeEventHandler = ehOnEnterBreakMode;
					m_DebuggerEvents.OnEnterBreakMode += m_OnEnterBreakModeEventHandler;
					m_OnEnterDesignModeEventHandler = ehOnEnterDesignMode;
					m_DebuggerEvents.OnEnterDesignMode += m_OnEnterDesignModeEventHandler;
					m_OnEnterRunModeEventHandler = ehOnEnterRunMode;
					m_DebuggerEvents.OnEnterRunMode += m_OnEnterRunModeEventHandler;
					m_OnExceptionNotHandledEventHandler = ehOnExceptionNotHandled;
					m_DebuggerEvents.OnExceptionNotHandled += m_OnExceptionNotHandledEventHandler;
					m_OnExceptionThrownEventHandler = ehOnExceptionThrown;
					m_DebuggerEvents.OnExceptionThrown += m_OnExceptionThrownEventHandler;
				}
				void ehOnContextChanged(Process newProcess, Program newProgram, Thread newThread, StackFrame newStackFrame) {
					FireHandler(EventKey.DebuggerContextChanged, new DebuggerContextChangedEventArgs(newProcess, newProgram, newThread, newStackFrame));
				}
				void ehOnEnterBreakMode(dbgEventReason reason, ref dbgExecutionAction executionAction) {
					// The args start with the IDE's action. A listener may replace it, and the new
					// value is written back through the ref parameter to steer how the debugger
					// continues.
					DebuggerEnterBreakModeEventArgs ea = new DebuggerEnterBreakModeEventArgs(reason, executionAction);
					FireHandler(EventKey.DebuggerEnterBreakMode, ea);
					if (executionAction != ea.ExecutionAction) {
						executionAction = ea.ExecutionAction;
					}
				}
				void ehOnEnterDesignMode(dbgEventReason reason) {
					FireHandler(EventKey.DebuggerEnterDesignMode, new DebuggerEnterModeEventArgs(reason));
				}
				void ehOnEnterRunMode(dbgEventReason reason) {
					FireHandler(EventKey.DebuggerEnterRunMode, new DebuggerEnterModeEventArgs(reason));
				}
				void ehOnExceptionNotHandled(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction) {
					// Same write-back as break mode: a listener's change to ExceptionAction
					// reaches the IDE through the ref parameter.
					DebuggerExceptionEventArgs ea = new DebuggerExceptionEventArgs(exceptionType, name, code, description, exceptionAction);
					FireHandler(EventKey.DebuggerExceptionNotHandled, ea);
					if (exceptionAction != ea.ExceptionAction) {
						exceptionAction = ea.ExceptionAction;
					}
				}
				void ehOnExceptionThrown(string exceptionType, string name, int code, string description, ref dbgExceptionAction exceptionAction) {
					// Thrown exceptions use the same args type as unhandled ones and are told
					// apart only by the event key.
					DebuggerExceptionEventArgs ea = new DebuggerExceptionEventArgs(exceptionType, name, code, description, exceptionAction);
					FireHandler(EventKey.DebuggerExceptionThrown, ea);
					if (exceptionAction != ea.ExceptionAction) {
						exceptionAction = ea.ExceptionAction;
					}
				}
			}
		}
	}
}
