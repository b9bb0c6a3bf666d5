/*
 * Tracks and toggles the Visual Studio debugger's break-on-exception setting for managed (CLR)
 * exceptions. As an internal debugger event listener, it stores the IDebugSession3 from each
 * session event, caches the managed default exceptions with all their descendants, and reads the
 * current state back from the exceptions set on the session. ToggleState switches between breaking
 * on all and on none by rewriting every cached exception's state, and running the Debug.Exceptions
 * command triggers a fresh read. State changes raise CurrentStateChanged. Start subscribes and
 * builds the cache, and Stop unsubscribes and drops it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Debugger;
using DevExpress.CodeRush.Diagnostics.Interop;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer {
	/// <summary>
	/// Mixed means the set managed exceptions disagree; None means there is no session or no set
	/// exceptions were read.
	/// </summary>
	enum BreakOnExceptionState { None, Mixed, BreakOnAll, BreakOnNone, BreakOnThrown, BreakOnUnhandled }
	class BreakOnExceptionEngine: IInternalDebuggerEventListener {
		IDebugSession3 _Session;
		/// <summary>
		/// Managed default exceptions plus all descendants; null until built, and reset by Stop.
		/// </summary>
		List<EXCEPTION_INFO> _ExceptionsCache;
		BreakOnExceptionState _State;

		public event EventHandler CurrentStateChanged;
		public void Start() {
			DevExpress.CodeRush.VSCore.Manager.InternalDebuggerManager.Subscribe(this);
			EventNexus.CommandExecuted += EventNexus_CommandExecuted;
			BuildExceptionsCache();
		}
		public void Stop() {
			DevExpress.CodeRush.VSCore.Manager.InternalDebuggerManager.Unsubscribe(this);
			EventNexus.CommandExecuted -= EventNexus_CommandExecuted;
			_ExceptionsCache = null;
		}
		/// <summary>
		/// Any state other than BreakOnAll, including Mixed and None, toggles to BreakOnAll;
		/// BreakOnAll toggles to BreakOnNone.
		/// </summary>
		public void ToggleState() {
			BreakOnExceptionState newState = _State == BreakOnExceptionState.BreakOnAll ? BreakOnExceptionState.BreakOnNone : BreakOnExceptionState.BreakOnAll;
			SetStateToVS(newState);
			_State = newState;
			OnCurrentStateChanged(EventArgs.Empty);
		}
		public BreakOnExceptionState State { get { return _State; } }
		void BuildExceptionsCache() {
			// Built once: an existing cache is kept until Stop clears it.
			if (_Session == null || _ExceptionsCache != null) return;
			var exceptions = GetDefaultExceptions();
			var result = new List<EXCEPTION_INFO>();
			Guid managedEngineGUID = VSConstants.DebugEnginesGuids.ManagedOnly_guid;
			foreach (var item in exceptions)
				if (item.guidType == managedEngineGUID)
					result.Add(item);
			// Count is re-read on each pass, so children appended here are visited too, walking
			// the whole tree breadth-first.
			for (int i = 0; i < result.Count; i++) {
				var childExceptions = GetDefaultExceptions(result[i]);
				result.AddRange(childExceptions);
			}
			_ExceptionsCache = result;
		}

		void EventNexus_CommandExecuted(CommandExecutedEventArgs ea) {
			if (ea.CommandName == "Debug.Exceptions") {
				_State = GetStateFromVS();
				OnCurrentStateChanged(EventArgs.Empty);
			}
		}
		EXCEPTION_INFO[] GetDefaultExceptions(EXCEPTION_INFO? parentException = null) {
			IEnumDebugExceptionInfo2 enumerator;
			// A null parent enumerates top-level entries; a parent is wrapped in a one-element
			// array to enumerate its children.
			int hr = _Session.EnumDefaultExceptions(parentException.HasValue ? new EXCEPTION_INFO[] { parentException.Value } : null, out enumerator);
			if (HResult.Failed(hr) || enumerator == null) {
				// S_FALSE still returns an empty array but is not logged.
				if (hr != VSConstants.S_FALSE)
					Log.SendError("BOE: Could not enum default exceptions for {0}. Error code is {1}", parentException.HasValue ? parentException.Value.bstrExceptionName : "", hr);
				return new EXCEPTION_INFO[0];
			}
			return GetExceptions(enumerator);
		}
		EXCEPTION_INFO[] GetSetManagedExceptions() {
			var managedEngineGUID = VSConstants.DebugEnginesGuids.ManagedOnly_guid;
			IEnumDebugExceptionInfo2 enumerator;
			int hr = _Session.EnumSetExceptions(null, null, ref managedEngineGUID, out enumerator);
			if (HResult.Failed(hr) || enumerator == null) {
				Log.SendError("BOE: Could not enum set exceptions. Error code is {0}", hr);
				return new EXCEPTION_INFO[0];
			}
			return GetExceptions(enumerator);
		}
		static EXCEPTION_INFO[] GetExceptions(IEnumDebugExceptionInfo2 enumerator) {
			uint count;
			int hr = enumerator.GetCount(out count);
			// count is unsigned, so this catches only zero, which is logged even when hr
			// succeeded.
			if (HResult.Failed(hr) || count <= 0) {
				Log.SendError("BOE: Could not get exceptions count from enumerator. Error code is {0}", hr);
				return new EXCEPTION_INFO[0];
			}

			var result = new EXCEPTION_INFO[count];
			uint fetchedCount = 0;
			// One Next call fetches every entry into an array sized by GetCount.
			hr = enumerator.Next(count, result, ref fetchedCount);
			if (HResult.Failed(hr) || fetchedCount == 0) {
				Log.SendError("BOE: Could not fetch exceptions from enumerator. Error code is {0}", hr);
				return new EXCEPTION_INFO[0];
			}
			return result;
		}
		BreakOnExceptionState GetStateFromVS() {
			if (_Session == null)
				return BreakOnExceptionState.None;
			BreakOnExceptionState state = BreakOnExceptionState.None;
			var managedExceptions = GetSetManagedExceptions();
			// GetExceptionState never yields None, so the first entry fixes state; e.g. BreakOnAll
			// followed by BreakOnNone returns Mixed, while an empty list returns None.
			for (int i = 0; i < managedExceptions.Length; i++) {
				BreakOnExceptionState currentState = GetExceptionState(managedExceptions[i].dwState);
				if (state == BreakOnExceptionState.None)
					state = currentState;
				else if (state != currentState)
					return BreakOnExceptionState.Mixed;
			}
			return state;
		}
		void SetStateToVS(BreakOnExceptionState state) {
			BuildExceptionsCache();
			if (_Session == null || _ExceptionsCache == null) return;
			Guid empty = Guid.Empty;
			// Existing set exceptions are cleared before each cached exception is written with the
			// new state; the loop returns at the first failed SetException.
			int hr = _Session.RemoveAllSetExceptions(ref empty);
			if (HResult.Failed(hr)) {
				Log.SendError("BOE: Could not clear state for CLR exceptions. HResult={0}", hr);
				return;
			}
			enum_EXCEPTION_STATE exceptionState = GetExceptionState(state);
			// One array is reused because SetException takes an array; only its single element is
			// replaced on each pass.
			var targetExceptions = new EXCEPTION_INFO[1];
			foreach (var exception in _ExceptionsCache) {
				targetExceptions[0] = new EXCEPTION_INFO {
					guidType = exception.guidType,
					bstrExceptionName = exception.bstrExceptionName,
					bstrProgramName = null,
					dwState = exceptionState,
					dwCode = 0,
					pProgram = null
				};
				hr = _Session.SetException(targetExceptions);
				if (HResult.Failed(hr)) {
					Log.SendError("BOE: Could not set {0} state for {1}. HResult={2}", state, exception.bstrExceptionName, hr);
					return;
				}
			}
		}
		/// <summary>
		/// Every result keeps second-chance stopping and Just My Code support, and None and Mixed
		/// fall through to the same flags as BreakOnNone.
		/// </summary>
		static enum_EXCEPTION_STATE GetExceptionState(BreakOnExceptionState state) {
			switch (state) {
				case BreakOnExceptionState.BreakOnAll:
					return enum_EXCEPTION_STATE.EXCEPTION_STOP_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_SECOND_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_UNCAUGHT | enum_EXCEPTION_STATE.EXCEPTION_JUST_MY_CODE_SUPPORTED;
				case BreakOnExceptionState.BreakOnNone:
					return enum_EXCEPTION_STATE.EXCEPTION_STOP_SECOND_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_JUST_MY_CODE_SUPPORTED;
				case BreakOnExceptionState.BreakOnThrown:
					return enum_EXCEPTION_STATE.EXCEPTION_STOP_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_SECOND_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_JUST_MY_CODE_SUPPORTED;
				case BreakOnExceptionState.BreakOnUnhandled:
					return enum_EXCEPTION_STATE.EXCEPTION_STOP_SECOND_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_UNCAUGHT | enum_EXCEPTION_STATE.EXCEPTION_JUST_MY_CODE_SUPPORTED;
				default:
					return enum_EXCEPTION_STATE.EXCEPTION_STOP_SECOND_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_JUST_MY_CODE_SUPPORTED;
			}
		}
		static BreakOnExceptionState GetExceptionState(enum_EXCEPTION_STATE exceptionState) {
			// Checks run from the widest mask down, since HasFlag needs all listed bits:
			// BreakOnAll flags pass the first test, BreakOnThrown flags lack user-uncaught and
			// pass the second, and BreakOnUnhandled flags pass only the third.
			if (exceptionState.HasFlag(enum_EXCEPTION_STATE.EXCEPTION_STOP_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_UNCAUGHT))
				return BreakOnExceptionState.BreakOnAll;
			if (exceptionState.HasFlag(enum_EXCEPTION_STATE.EXCEPTION_STOP_FIRST_CHANCE | enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_FIRST_CHANCE))
				return BreakOnExceptionState.BreakOnThrown;
			if (exceptionState.HasFlag(enum_EXCEPTION_STATE.EXCEPTION_STOP_USER_UNCAUGHT))
				return BreakOnExceptionState.BreakOnUnhandled;
			return BreakOnExceptionState.BreakOnNone;
		}
		protected virtual void OnCurrentStateChanged(EventArgs ea) {
			// Copying the delegate first keeps a handler removed on another thread from nulling it
			// between the check and the call.
			var eventInstance = CurrentStateChanged;
			if (eventInstance != null)
				eventInstance(this, ea);
		}

		/// <summary>
		/// Used for both session creation and destruction; the state is re-read but no event is
		/// raised here.
		/// </summary>
		void SetDebugSession(IDebugSession3 session) {
			Log.SendMsg("BOE: set debug session. Null = {0}", session == null);
			_Session = session;
			BuildExceptionsCache();
			_State = GetStateFromVS();
		}

		public int OnCurrentFrameChange(InternalDebuggerProperties properties) {
			return VSConstants.S_OK;
		}
		public int OnCurrentStatementChange(InternalDebuggerProperties properties) {
			return VSConstants.S_OK;
		}
		public int OnCurrentThreadChange(InternalDebuggerProperties properties) {
			return VSConstants.S_OK;
		}
		public int OnSessionCreate(InternalDebuggerProperties properties) {
			SetDebugSession(properties.Session);
			return VSConstants.S_OK;
		}
		public int OnSessionDestroy(InternalDebuggerProperties properties) {
			SetDebugSession(properties.Session);
			return VSConstants.S_OK;

		}
		public int OnSetNextStatement(InternalDebuggerProperties properties) {
			return VSConstants.S_OK;
		}
	}
}
