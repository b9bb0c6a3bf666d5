/*
 * Follows the Visual Studio debugger's current statement and scope for a debugger visualizer, and
 * raises events to subscribers when the statement, the scope or an exception changes. Debug events
 * arrive through IDebugEventCallback2.Event and are classified by GetDebugEventType. Only three
 * kinds are acted on: exception events record the thread, message events push or pop the
 * _TracingScopes stack, and statement changes build a new context and replace the active one.
 * Start registers the callback, creates the three caches and sets the state to Started; Stop saves
 * expression expansion state, drops the caches and unregisters. Command hooks set _LeavingScope
 * ahead of the next statement change, and query methods such as EvaluateExpression read the shared
 * _ActiveContext and return null or false when none exists.
 */
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Debugger;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Diagnostics;
using CR_DebuggerVisualizer.Options;
using Log = DevExpress.CodeRush.Diagnostics.DebugMode.Log;

namespace CR_DebuggerVisualizer {
  /// <summary>
  /// Four interfaces take input here: the shell debugger callback, shell mode events, internal
  /// debugger notifications and the engine contract. Public members serve callers that query values
  /// or show data tips.
  /// </summary>
  internal class DebuggerVisualizerEngine : IDebugEventCallback2, IVsDebuggerEvents, IDebuggerVisualizerEngine, IDebugVisualizerEngine, IInternalDebuggerEventListener {

    /// <summary>
    /// Tag that InsertBreakpointFor puts on each breakpoint it creates. RemoveCustomBreakpoints
    /// deletes by this exact value, so both places must keep using the same string.
    /// </summary>
    const string STR_DebugVisualizer = "$DebugVisualizer$";
    const uint UINT_EnumFrameInfoFlags = 7340097u;
    /// <summary>
    /// Prefixes of the breakpoint messages that InsertBreakpointFor writes. The Message branch of
    /// Event recognises them, and the scope's id text follows the prefix.
    /// </summary>
    const string STR_DVLeavingScope = "DV: Leaving scope ";
    const string STR_DVEnteringScope = "DV: Entering scope ";
    /// <summary>
    /// Interface checks cannot identify these events, so GetDebugEventType matches their riidEvent
    /// against these GUIDs instead.
    /// </summary>
    private static readonly Guid GUID_IDebugProcessContinueEvent = new Guid("{C703EBEA-42E7-4768-85A9-692EECBA567B}");
    private static readonly Guid GUID_StatementChangedEvent = new Guid("{ce6f92d3-4222-4b1e-830d-3ecff112bf22}");
    private static readonly Guid GUID_ICurrentThreadChangedEvent = new Guid("{8764364b-0c52-4c7c-af6a-8b19a8c98226}");
    private static readonly Guid GUID_InternalEnterBreakMode = new Guid("04bcb310-5e1a-469c-87c6-4971e6c8483a");
    private static readonly Guid GUID_InternalExitBreakMode = new Guid("29e2d4a0-503e-4e17-91ea-ea021570a857");
    private static readonly Guid GUID_InternalExpressionDirtyEvent = new Guid("a1341116-e6ef-4c63-94eb-888680b79674");

    static readonly string[] _CommandsCausingLeavingCurrentScope = new string[] { 
      "Debug.Start", "Debug.StepOut", 
      "Debug.RunToCursor", "Debug.SetNextStatement", 
      "Debug.Restart", "Debug.RunFlaggedThreadsToCursor", 
      "Debug.StepOutCurrentProcess" 
    };

    /// <summary>
    /// Holds real scopes, pushed on statement changes, and sentinel scopes, pushed on "Entering
    /// scope" messages. The top is expected to be the active scope. Every pop first checks the top
    /// entry, so an unexpected message or command leaves the stack unchanged.
    /// </summary>
    Stack<IDebugScope> _TracingScopes = new Stack<IDebugScope>();
    IVsDebugger _ShellDebugger;
    IVsDebugger2 _ShellDebugger2;
    IDebuggerContextProcessorsProvider _ContextProcessorsProvider;
    IDebuggerContext _ActiveContext;
    /// <summary>
    /// Marks that the next scope change should be reported as leaving the old scope. Leaving
    /// messages and some commands set it. Only SignalCommand clears it.
    /// </summary>
    bool _LeavingScope;
    /// <summary>
    /// The On* raisers below fire events only while this is Started, so events that arrive before
    /// Start or after Stop reach no subscriber.
    /// </summary>
    EngineState _State = EngineState.Stopped;
    LocalsCache _LocalsCache;
    ArgumentsCache _ArgumentsCache;
    ExpressionTreeCache _ExpressionsCache;
    /// <summary>
    /// Ids of threads that hit an exception event. Each id waits here until the next statement
    /// change on that thread raises ExceptionOccured.
    /// </summary>
    List<uint> _ThreadsWithExceptions = new List<uint>();

    #region Private methods
    /// <summary>
    /// Checks the interfaces in a fixed order and returns the first match, so an event object
    /// implementing several of them is classified by the earliest check. A null pEvent passes no
    /// check and ends as Unknown.
    /// </summary>
    DebugEventType GetDebugEventType(Microsoft.VisualStudio.Debugger.Interop.IDebugEvent2 pEvent, System.Guid riidEvent) {
      if (pEvent is IDebugActivateDocumentEvent2) return DebugEventType.ActivateDocument;
      if (pEvent is IDebugBeforeSymbolSearchEvent2) return DebugEventType.BeforeSymbolSearch;
      if (pEvent is IDebugBreakEvent2) return DebugEventType.BreakEvent;
      if (pEvent is IDebugBreakpointBoundEvent2) return DebugEventType.BreakpointBound;
      if (pEvent is IDebugBreakpointErrorEvent2) return DebugEventType.BreakpointError;
      if (pEvent is IDebugBreakpointEvent2) return DebugEventType.BreakpointEvent;
      if (pEvent is IDebugBreakpointUnboundEvent2) return DebugEventType.BreakpointUnbound;
      if (pEvent is IDebugCanStopEvent2) return DebugEventType.CanStop;
      if (pEvent is IDebugDocumentTextEvents2) return DebugEventType.DocumentText;
      if (pEvent is IDebugEngineCreateEvent2) return DebugEventType.EngineCreate;
      if (pEvent is IDebugEntryPointEvent2) return DebugEventType.EntryPoint;
      if (pEvent is IDebugErrorEvent2) return DebugEventType.Error;
      if (pEvent is IDebugEventCallback2) return DebugEventType.EventCallback;
      if (pEvent is IDebugExceptionEvent2) return DebugEventType.Exception;
      if (pEvent is IDebugExpressionEvaluationCompleteEvent2) return DebugEventType.ExpressionEvaluationComplete;
      if (pEvent is IDebugInterceptExceptionCompleteEvent2) return DebugEventType.InterceptExceptionComplete;
      if (pEvent is IDebugLoadCompleteEvent2) return DebugEventType.LoadComplete;
      if (pEvent is IDebugMessageEvent2) return DebugEventType.Message;
      if (pEvent is IDebugModuleLoadEvent2) return DebugEventType.ModuleLoad;
      if (pEvent is IDebugNoSymbolsEvent2) return DebugEventType.NoSymbols;
      if (pEvent is IDebugOutputStringEvent2) return DebugEventType.OutputString;
      if (pEvent is IDebugPortEvents2) return DebugEventType.Port;
      if (pEvent is IDebugProcessCreateEvent2) return DebugEventType.ProcessCreate;
      if (pEvent is IDebugProcessDestroyEvent2) return DebugEventType.ProcessDestroy;
      if (pEvent is IDebugProgramCreateEvent2) return DebugEventType.ProgramCreate;
      if (pEvent is IDebugProgramDestroyEvent2) return DebugEventType.ProgramDestroy;
      if (pEvent is IDebugProgramDestroyEventFlags2) return DebugEventType.ProgramDestroyFlags;
      if (pEvent is IDebugProgramNameChangedEvent2) return DebugEventType.ProgramNameChanged;
      if (pEvent is IDebugPropertyCreateEvent2) return DebugEventType.PropertyCreate;
      if (pEvent is IDebugPropertyDestroyEvent2) return DebugEventType.PropertyDestroy;
      if (pEvent is IDebugReturnValueEvent2) return DebugEventType.ReturnValue;
      if (pEvent is IDebugSettingsCallback2) return DebugEventType.SettingsCallback;
      if (pEvent is IDebugStepCompleteEvent2) return DebugEventType.StepComplete;
      if (pEvent is IDebugSymbolSearchEvent2) return DebugEventType.SymbolSearch;
      if (pEvent is IDebugThreadCreateEvent2) return DebugEventType.ThreadCreate;
      if (pEvent is IDebugThreadDestroyEvent2) return DebugEventType.ThreadDestroy;
      if (pEvent is IDebugThreadNameChangedEvent2) return DebugEventType.ThreadNameChanged;

      // GUIDs are consulted only for a non-null event that matched no interface. For example, an
      // event whose riidEvent equals GUID_StatementChangedEvent becomes StatementChanged, and any
      // other non-null event becomes the generic Event.
      if (pEvent != null) {
        if (riidEvent == DebuggerVisualizerEngine.GUID_IDebugProcessContinueEvent) return DebugEventType.ProcessContinue;
        if (riidEvent == DebuggerVisualizerEngine.GUID_StatementChangedEvent) return DebugEventType.StatementChanged;
        if (riidEvent == DebuggerVisualizerEngine.GUID_ICurrentThreadChangedEvent) return DebugEventType.CurrentThreadChanged;
        if (riidEvent == DebuggerVisualizerEngine.GUID_InternalEnterBreakMode) return DebugEventType.EnterBreakMode;
        if (riidEvent == DebuggerVisualizerEngine.GUID_InternalExitBreakMode) return DebugEventType.ExitBreakMode;
        if (riidEvent == DebuggerVisualizerEngine.GUID_InternalExpressionDirtyEvent )
          return DebugEventType.ExpressionDirty;

        return DebugEventType.Event;
      }

      return DebugEventType.Unknown;
    }
    #endregion
    #region IDebugEventCallback2 Members
    /// <summary>
    /// Single entry point for every shell debug event. Only Exception, Message and StatementChanged
    /// change state; other types are only logged. It returns S_OK on every path, including after a
    /// caught exception.
    /// </summary>
    int IDebugEventCallback2.Event(Microsoft.VisualStudio.Debugger.Interop.IDebugEngine2 pEngine, Microsoft.VisualStudio.Debugger.Interop.IDebugProcess2 pProcess, Microsoft.VisualStudio.Debugger.Interop.IDebugProgram2 pProgram, Microsoft.VisualStudio.Debugger.Interop.IDebugThread2 pThread, Microsoft.VisualStudio.Debugger.Interop.IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib) {
      DebugEventType debugEventType = DebugEventType.Unknown;

      try {
        debugEventType = GetDebugEventType(pEvent, riidEvent);

        // For generic or unknown events the type name alone does not say which event arrived, so
        // the GUID is added to the log line.
        if( DebuggerVisualizerPlugIn.LogDebuggerInfo ) {
          if( debugEventType == DebugEventType.Event ||
              debugEventType == DebugEventType.Unknown ) { 
            Log.SendMsg("Captured debugger event \"{0}\" ({2}) with attributes {1}",
              debugEventType,
              (enum_EVENTATTRIBUTES)dwAttrib,
              riidEvent);
          }
          else
            Log.SendMsg("Captured debugger event \"{0}\" with attributes {1}",
              debugEventType,
              (enum_EVENTATTRIBUTES)dwAttrib);
        }

        // Only the StatementChanged branch assigns a context. The other branches return without
        // building one.
        IDebuggerContext context = null;
        // Exception events raise nothing yet. The thread id is stored, and the event reaches
        // subscribers at that thread's next statement change, when a context for the new position
        // exists.
        if( debugEventType == DebugEventType.Exception ) {
          var exception = pEvent as IDebugExceptionEvent2;
          if( exception == null )
            return VSConstants.S_OK;

          if( pThread == null )
            return VSConstants.S_OK;

          uint id;
          if( pThread.GetThreadId(out id) != VSConstants.S_OK )
            return VSConstants.S_OK;

          // A thread is recorded only once here, so the statement-changed branch removes its single
          // entry. Until a statement change arrives for that thread, the id
          // stays listed and the exception event has not yet been raised.
          if( !this._ThreadsWithExceptions.Contains(id) )
            this._ThreadsWithExceptions.Add(id);
          // An exception event also deletes every breakpoint tagged with STR_DebugVisualizer.
          this.RemoveCustomBreakpoints();
          return VSConstants.S_OK;
        }

        if( debugEventType == DebugEventType.Message ) {
          var msgEvent = pEvent as IDebugMessageEvent2;
          if( msgEvent == null )
            return VSConstants.S_OK;

          string message;
          uint id;
          string description;
          uint messageType;
          // GetMessage fills its message type through an array parameter, so a one-element array
          // is passed.
          var typeArray = new enum_MESSAGETYPE[1];

          if( msgEvent.GetMessage(typeArray, out message, out id, out description, out messageType) != VSConstants.S_OK ||
            String.IsNullOrEmpty(message) )
            return VSConstants.S_OK;

          // A leaving message pops only when it names the top entry: a real scope is compared by
          // Id, a sentinel by SentinelId. For example, a top real scope with Id 7 and the message
          // "DV: Leaving scope 7" is popped, _LeavingScope becomes true, and its cached locals,
          // arguments and trees are cleared.
          if( message.StartsWith(STR_DVLeavingScope) ) {
            // With an empty stack there is nothing a leaving message could name, so it is ignored.
            if( this._TracingScopes.Count == 0 )
              return VSConstants.S_OK;

            var scope = this._TracingScopes.Peek();
            if( !scope.IsSentinel && message.StartsWith(STR_DVLeavingScope + scope.Id.ToString()) ) {
              this._LeavingScope = true;
              this._TracingScopes.Pop();
              this.OnScopeLeft(scope);
            }
            else if( scope.IsSentinel && message.StartsWith(STR_DVLeavingScope + scope.SentinelId.ToString()) )
              this._TracingScopes.Pop();

            return VSConstants.S_OK;
          }
          else if( message.StartsWith(STR_DVEnteringScope) )
            this._TracingScopes.Push(new SentinelScope(message.Substring(STR_DVEnteringScope.Length).TrimEnd()));

          return VSConstants.S_OK;
        }

        // Order matters in this branch: build the context, deliver any pending exception, detect a
        // scope change, unwind sentinels, push the scope, replace the active context, then raise
        // the statement event.
        if( debugEventType == DebugEventType.StatementChanged ) {
          context = this.GetActiveContext(pThread);
          // GetActiveContext returns null for a missing stack or a language disabled in options,
          // and such statements are ignored completely.
          if( context == null || context.Scope == null )
            return VSConstants.S_OK;

          uint id;
          if( pThread.GetThreadId(out id) != VSConstants.S_OK )
            return VSConstants.S_OK;

          // The exception recorded earlier is raised now with the context of the new position,
          // then the id is removed so it fires only once.
          if( this._ThreadsWithExceptions.Contains(id) ) {
            this.OnExceptionOccured(context);
            this._ThreadsWithExceptions.Remove(id);
          }

          // A change counts when a command or message already flagged leaving, or when the new
          // scope differs from the active one.
          bool scopeChanged = this._LeavingScope || this.IsActiveScopeChanged(context);
          if( scopeChanged ) {
            if( this._ActiveContext != null ) {
              var oldScope = this._ActiveContext.Scope;
              // The old scope counts as left when the previous statement range covers its end
              // trace position. It is then popped if on top, and its caches are cleared.
              if( this._ActiveContext.StatementRange.Contains(oldScope.EndTraceLine, oldScope.EndTraceColumn) ) {
                if( this._TracingScopes.Count > 0 && this._TracingScopes.Peek().Equals(oldScope) )
                  this._TracingScopes.Pop();

                this.OnScopeLeft(oldScope);
                this._LeavingScope = true;
              }
            }
            // OnActiveScopeChanged receives the previous context, because ReplaceActiveContext
            // runs only further down. On the first statement _ActiveContext is null, so no event
            // is raised.
            this.OnActiveScopeChanged(this._ActiveContext, this._LeavingScope);
          }

          if( this._TracingScopes.Count > 0 ) {
            var topScope = this._TracingScopes.Peek();
            // When the top is a sentinel with the new scope's SentinelId, entries sharing that id
            // are popped, up to the number of real scopes carrying it.
            if( topScope.IsSentinel && topScope.SentinelId == context.Scope.SentinelId ) {
              int idsCount = this._TracingScopes.Count(scope => !scope.IsSentinel && scope.SentinelId == topScope.SentinelId);
              // Each pop decrements idsCount. Example, top to bottom: sentinel S, real A(S), real
              // B(S). idsCount starts at 2, S and A are popped, and B stays on the stack.
              for( ; this._TracingScopes.Count > 0 && idsCount > 0 && this._TracingScopes.Peek().SentinelId == topScope.SentinelId; idsCount-- )
                this._TracingScopes.Pop();

              // If the stack empties or a different SentinelId reaches the top before idsCount
              // hits zero, the shortfall is only logged.
              if( idsCount > 0 )
                Log.SendError("DV: Sentinel scopes count mismatch");
            }
          }

          // A repeat statement in the same scope does not push again, so the stack grows only when
          // the scope differs from the top.
          if( this._TracingScopes.Count == 0 || !this._TracingScopes.Peek().Equals(context.Scope) )
            this._TracingScopes.Push(context.Scope);

          // The context is replaced, which disposes the old one, before the event is raised.
          // Handlers and the query methods then read the new context.
          this.ReplaceActiveContext(context);
          this.RemoveCustomBreakpoints();
          this.OnCurrentStatementChanged(context, scopeChanged);
          return VSConstants.S_OK;
        }
      } catch( Exception e ) {
        Log.SendException(String.Format("Exception thrown in DV. Event type: {0}.", debugEventType), e);
      } finally {
        // The finally block runs on every early return too. It releases the runtime callable
        // wrappers of all five COM arguments, so none of them may be used after this method
        // returns.
        if( pEngine != null && Marshal.IsComObject(pEngine) )
          Marshal.ReleaseComObject(pEngine);
        if( pProcess != null && Marshal.IsComObject(pProcess) )
          Marshal.ReleaseComObject(pProcess);
        if( pProgram != null && Marshal.IsComObject(pProgram) )
          Marshal.ReleaseComObject(pProgram);
        if( pThread != null && Marshal.IsComObject(pThread) )
          Marshal.ReleaseComObject(pThread);
        if( pEvent != null && Marshal.IsComObject(pEvent) )
          Marshal.ReleaseComObject(pEvent);
      }

      return VSConstants.S_OK;
    }
    #endregion
    #region IVsDebuggerEvents
    /// <summary>
    /// Mode changes are acknowledged but ignored.
    /// </summary>
    int IVsDebuggerEvents.OnModeChange(DBGMODE dbgmodeNew) {
      return VSConstants.S_OK;
    }
    #endregion
    #region IDebuggerVisualizerEngine Members
    /// <summary>
    /// Each shell debugger interface is fetched once. If either is unavailable, the method logs and
    /// returns before subscribing or creating caches, and _State stays Stopped.
    /// </summary>
    public void Start() {
      if( _ShellDebugger == null ) {
        _ShellDebugger = VisualStudioServices.VsShellDebugger;
        if( _ShellDebugger != null )
          _ShellDebugger.AdviseDebugEventCallback(this);
        else {
          DevExpress.CodeRush.Diagnostics.Interop.Log.SendError("Debug Visualizer could not attach to IVsDebugger instance.");
          return;
        }
      }
      if( _ShellDebugger2 == null ) {
        _ShellDebugger2 = VisualStudioServices.VsShellDebugger as IVsDebugger2;
        if( _ShellDebugger2 == null ) {
          DevExpress.CodeRush.Diagnostics.Interop.Log.SendError("Debug Visualizer could not attach to IVsDebugger2 instance.");
          return;          
        }
      }
      Manager.InternalDebuggerManager.Subscribe(this);

      this._LocalsCache = new LocalsCache();
      this._ArgumentsCache = new ArgumentsCache();
      this._ExpressionsCache = new ExpressionTreeCache();

      // Restores the expansion state of expression trees that a previous Stop saved.
      this._ExpressionsCache.RestoreExpandedExpressionTreesFromCache();

      _State = EngineState.Started;

      EventNexus.CommandExecuting += EventNexus_CommandExecuting;
      EventNexus.BeforeActionExecute += EventNexus_BeforeActionExecute;

      // Stop(false) keeps _ActiveContext. A restart during a running session re-raises the
      // statement change with scopeChanged true, so subscribers receive that context again.
      if( CodeRush.Debugger.InRunMode || CodeRush.Debugger.InBreakMode ) {
        if( this._ActiveContext != null )
          this.OnCurrentStatementChanged(
            this._ActiveContext,
            true);
      }
    }

    /// <summary>
    /// Expansion state is always saved. Only when debuggerStopped is true (and a shell debugger is
    /// attached) is the callback unadvised and the active context's call stack disposed. With
    /// false, the callback and context stay for a later Start.
    /// </summary>
    public void Stop(bool debuggerStopped) {
      if( _ExpressionsCache != null && _ActiveContext != null && _ActiveContext.File != null ) {
        foreach( ExpressionTree tree in _ActiveContext.GetExpressionTrees() )
          _ExpressionsCache.SaveExpansionState(tree, _ActiveContext.TextDocument);
      }
      if( this._ExpressionsCache != null )
        this._ExpressionsCache.SaveExpandedExpressionTreesToCache();
      if( debuggerStopped && _ShellDebugger != null ) {
        _ShellDebugger.UnadviseDebugEventCallback(this);
        _ShellDebugger = null;
        _ShellDebugger2 = null;
        if( _ActiveContext != null )
          _ActiveContext.CallStack.Dispose();
        _ActiveContext = null;
      }
      if( _ContextProcessorsProvider != null ) {
        _ContextProcessorsProvider.ContextProcessed -= OnContextProcessed;
        _ContextProcessorsProvider.CleanUpProcessors();
        _ContextProcessorsProvider = null;
      }
      Manager.InternalDebuggerManager.Unsubscribe(this);

      _LocalsCache = null;
      _ArgumentsCache = null;
      _ExpressionsCache = null;
      _State = EngineState.Stopped;

      EventNexus.BeforeActionExecute -= EventNexus_BeforeActionExecute;
      EventNexus.CommandExecuting -= EventNexus_CommandExecuting;

      // Both the scope stack and the tagged breakpoints are cleared, so a later session starts
      // with no tracing state.
      _TracingScopes.Clear();
      RemoveCustomBreakpoints();
    }

    /// <summary>
    /// Forwards the CommandName parameter of a SignalCommand action to SignalCommand, with an empty
    /// group and id 0.
    /// </summary>
    void EventNexus_BeforeActionExecute(ExecuteEventArgs ea) {
      if( ea.Action.ActionName == "SignalCommand" ) {
        if( ea.Action.Parameters.Contains("CommandName") )
          this.SignalCommand(ea.Action.Parameters["CommandName"].Value as string, Guid.Empty, 0);
      }
    }

    void EventNexus_CommandExecuting(CommandExecutingEventArgs ea) {
      this.SignalCommand(ea.CommandName, ea.CommandGroup, ea.CommandID);
    }

    /// <summary>
    /// Commands are matched by group GUID and numeric id. Each match does one of three things: it
    /// only marks leaving; it pops the active scope if on top, clears that scope's caches and marks
    /// leaving; or it clears the flag. Other commands change nothing.
    /// </summary>
    void SignalCommand(string commandName, Guid group, int id) {
      if( group == (Guid)VisualStudioCommands.CMDSETID_StandardCommandSet97 ) {
        if( id == 258 ) {
          this._LeavingScope = true;
          return;          
        }
        else if( id == 295 ||
          id == 250 ||
          id == 251 ||
          id == 296 ) {

          // Without an active context there is no scope to leave.
          if( this._ActiveContext == null )
            return;

          var oldScope = this._ActiveContext.Scope;
          if( this._TracingScopes.Count > 0 && this._TracingScopes.Peek().Equals(oldScope) )
            this._TracingScopes.Pop();

          this.OnScopeLeft(oldScope);
          this._LeavingScope = true;
          return;
        }
        else if( id == 249 ||
          id == 248 ) {
          this._LeavingScope = false;
          return;
        }
      }
      else if( group == (Guid)VisualStudioCommands.GUID_VsDebugCommandSet ) {
        if( id == 372 ||
          id == 344 ) {

          if( this._ActiveContext == null )
            return;

          var oldScope = this._ActiveContext.Scope;
          if( this._TracingScopes.Count > 0 && this._TracingScopes.Peek().Equals(oldScope) )
            this._TracingScopes.Pop();

          this.OnScopeLeft(oldScope);
          this._LeavingScope = true;
          return;
        }
        else if( id == 343 ||
          id == 342 ||
          id == 351 ) {
          this._LeavingScope = false;
          return;
        }
      }
    }

    /// <summary>
    /// Unsubscribes from the old provider before subscribing to the new one, so only the current
    /// provider's ContextProcessed is forwarded. Passing null detaches.
    /// </summary>
    public void SetDebuggerContextProcessorsProvider(IDebuggerContextProcessorsProvider provider) {
      if( _ContextProcessorsProvider != null )
        _ContextProcessorsProvider.ContextProcessed -= OnContextProcessed;
      _ContextProcessorsProvider = provider;
      if( _ContextProcessorsProvider != null )
        _ContextProcessorsProvider.ContextProcessed += OnContextProcessed;
    }
    /// <summary>
    /// Does nothing when no provider is set.
    /// </summary>
    public void ProcessContext(IDebuggerContext debuggerContext, bool scopeChanged, ContextProcessingReason reason) {
      if( _ContextProcessorsProvider == null ) return;
      _ContextProcessorsProvider.ExecuteProcessors(debuggerContext, scopeChanged, reason);
    }

    public void ResetState() {
      if( _ContextProcessorsProvider == null ) return;
      _ContextProcessorsProvider.CleanUpProcessors();
    }
    /// <summary>
    /// Re-raises the provider's event with this engine as sender.
    /// </summary>
    void OnContextProcessed(object sender, DebuggerContextProcessedEventArgs e) {
      if( ContextProcessed != null ) ContextProcessed(this, e);
    }

    public EngineState State {
      get { return _State; }
    }

    /// <summary>
    /// True only when the active context's document is the editor's active text document.
    /// </summary>
    public bool IsActiveInCurrentView {
      get {
        if( _ActiveContext == null )
          return false;
        return _ActiveContext.TextDocument == CodeRush.Documents.ActiveTextDocument;
      }
    }

    public event EventHandler<DebuggerEventArgs> BreakpointHit;
    public event EventHandler<DebuggerEventArgs> DebugStepCompleted;
    public event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;
    public event EventHandler<DebuggerEventArgs> CurrentStatementChanged;
    public event EventHandler<DebuggerEventArgs> ActiveScopeChanged;
    public event EventHandler<DebuggerEventArgs> SetNextStatementExecuted;
    public event EventHandler<DebuggerEventArgs> ExceptionOccured;
    #endregion
    #region Private members
    /// <summary>
    /// Builds a fresh context from the thread's call stack, sharing the engine's three caches. It
    /// returns null for a null thread, an empty stack, or a first frame whose language is disabled
    /// in the options.
    /// </summary>
    IDebuggerContext GetActiveContext(IDebugThread2 pThread) {
      if( pThread == null ) return null;
      ICallStack stack = StackFrameCollection.FromDebugThread(pThread);
      if( stack == null || stack.FirstFrame == null || DebuggerVisualizerOptions.Current.DisabledLanguages.Contains(stack.FirstFrame.Language) )
        return null;
      return new DebuggerContext(stack, this._LocalsCache, this._ArgumentsCache, this._ExpressionsCache);
    }

    /// <summary>
    /// A missing new scope never counts as a change, and a missing old scope always does. Otherwise
    /// the scopes are compared with Equals.
    /// </summary>
    bool IsActiveScopeChanged(IDebuggerContext activeContext) {
      if( activeContext == null || activeContext.Scope == null )
        return false;
      if( _ActiveContext == null || _ActiveContext.Scope == null )
        return true;
      return !activeContext.Scope.Equals(_ActiveContext.Scope);
    }
    /// <summary>
    /// The engine owns the active context: passing the current one again is a no-op, and any other
    /// value disposes the old one before taking its place.
    /// </summary>
    void ReplaceActiveContext(IDebuggerContext newContext) {
      if( newContext == _ActiveContext ) return;
      if( _ActiveContext != null )
        _ActiveContext.Dispose();
      _ActiveContext = newContext;
    }

    /// <summary>
    /// Walks every debugger breakpoint and deletes only those tagged STR_DebugVisualizer.
    /// Breakpoints with any other tag are left alone.
    /// </summary>
    void RemoveCustomBreakpoints() {
      foreach( Breakpoint breakpoint in CodeRush.ApplicationObject.Debugger.Breakpoints ) {
        if( breakpoint.Tag == STR_DebugVisualizer ) {
          breakpoint.Delete();
        }
      }
    }
    /// <summary>
    /// While the given scope is not a sentinel, each entry on the stack gets one breakpoint at its
    /// start trace position and one at its end, with messages built from the given scope's
    /// SentinelId and Id.
    /// </summary>
    void InsertTracingBreakpoints(IDebugScope scope) {
      foreach( var traceScope in this._TracingScopes ) {
        if( !scope.IsSentinel ) {
          InsertBreakpointFor(traceScope.FileName, traceScope.StartTraceLine, traceScope.StartTraceColumn, STR_DVEnteringScope + scope.SentinelId.ToString());
          InsertBreakpointFor(traceScope.FileName, traceScope.EndTraceLine, traceScope.EndTraceColumn, STR_DVLeavingScope + scope.Id.ToString());
        }
      }
    }
    /// <summary>
    /// Breakpoints.Add returns a collection, because one request can bind to several locations.
    /// Each bound breakpoint gets the same settings.
    /// </summary>
    void InsertBreakpointFor(string fileName, int line, int column, string message) {
      foreach( Breakpoint2 bp in CodeRush.ApplicationObject.Debugger.Breakpoints.Add(
        "", 
        fileName, 
        line, 
        column, 
        "", 
        dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue,
        "",
        "",
        0, 
        "", 
        0, 
        dbgHitCountType.dbgHitCountTypeNone)) {
          // With BreakWhenHit false, execution continues past the breakpoint and only its message
          // is reported.
          bp.BreakWhenHit = false;
          bp.Tag = STR_DebugVisualizer;     
          bp.Message = message;
      }
    }
    /// <summary>
    /// Each raiser below ignores a null context and fires only while the engine is Started.
    /// </summary>
    void OnBreakpointHit(IDebuggerContext context, bool leavingScope) {
      if( context == null )
        return;

      if( _State == EngineState.Started && BreakpointHit != null )
        BreakpointHit(this, new DebuggerEventArgs(context, leavingScope));
    }
    void OnDebugStepCompleted(IDebuggerContext context, bool leavingScope) {
      if( context == null )
        return;

      if( _State == EngineState.Started && DebugStepCompleted != null )
        DebugStepCompleted(this, new DebuggerEventArgs(context, leavingScope));
    }
    void OnActiveScopeChanged(IDebuggerContext context, bool leavingScope) {
      if( context == null )
        return;

      if( _State == EngineState.Started && ActiveScopeChanged != null )
        ActiveScopeChanged(this, new DebuggerEventArgs(context, leavingScope));
    }
    /// <summary>
    /// Clears the cached locals, arguments and expression trees for the scope. The caches exist
    /// only between Start and Stop.
    /// </summary>
    void OnScopeLeft(IDebugScope scope) {
      if( scope == null )
        return;

      this._LocalsCache.Clear(scope);
      this._ArgumentsCache.Clear(scope);
      this._ExpressionsCache.ClearExpressionTrees(scope);
    }
    void OnCurrentStatementChanged(IDebuggerContext context, bool scopeChanged) {
      if( context == null )
        return;

      if( _State == EngineState.Started ) {
        if( DebuggerVisualizerPlugIn.LogDebuggerInfo )
          Log.SendMsg("DV: Current statement changed event raised.");
        if( CurrentStatementChanged != null )
          CurrentStatementChanged(this, new DebuggerEventArgs(context, scopeChanged));
      }
    }
    /// <summary>
    /// Clears the scope's expression trees and locals, but not its arguments, before raising. The
    /// event always passes true as its flag.
    /// </summary>
    void OnSetNextStatementExecuted(IDebuggerContext context) {
      if( context == null )
        return;

      if( this._State == EngineState.Started ) {
        this._ExpressionsCache.ClearExpressionTrees(context.Scope);
        this._LocalsCache.Clear(context.Scope);
        if( this.SetNextStatementExecuted != null )
          this.SetNextStatementExecuted(this, new DebuggerEventArgs(context, true));
      }
    }
    void OnExceptionOccured(IDebuggerContext context) {
      if( context == null )
        return;

      if( this._State == EngineState.Started && this.ExceptionOccured != null )
        this.ExceptionOccured(this, new DebuggerEventArgs(context, false));
    }
    #endregion

    #region IInternalDebuggerEventListener Members
    /// <summary>
    /// These internal notifications are acknowledged without action; statement changes are handled
    /// through the shell callback instead.
    /// </summary>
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
      return VSConstants.S_OK;
    }

    public int OnSessionDestroy(InternalDebuggerProperties properties) {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Unlike GetActiveContext, this builds the context without the disabled-language check. It
    /// replaces the active context and raises SetNextStatementExecuted. Exceptions are logged, and
    /// S_OK is returned on every path.
    /// </summary>
    public int OnSetNextStatement(InternalDebuggerProperties properties) {
      try {
        if( properties.Thread == null )
          return VSConstants.S_OK;
        var context = new DebuggerContext(StackFrameCollection.FromDebugThread(properties.Thread),
          this._LocalsCache, 
          this._ArgumentsCache, 
          this._ExpressionsCache);
        ReplaceActiveContext(context);
        this.OnSetNextStatementExecuted(context);
      } catch( System.Exception e ) {
        Log.SendException("Exception thrown in DV. Event type: SetNextStatement", e);
      }
      return VSConstants.S_OK;
    }
    #endregion

    #region ICallStackEngine Members

    /// <summary>
    /// Shows the debugger's own data tip for the result's source text. It returns false when there
    /// is no IVsDebugger2, result or context, when the text is empty, or when creating or showing
    /// the tip fails.
    /// </summary>
    public bool ShowDataTip(IExpressionResult result, Point point) {
      // http://blogs.msdn.com/visualstudio/archive/2009/04/16/data-tips-in-visual-studio-2010.aspx
      if( _ShellDebugger2 == null ||
        result == null ||
        _ActiveContext == null ) return false;

      string expression = result.SourceCode;
      if( String.IsNullOrEmpty(expression) )
        return false;

      IVsEnhancedDataTip dataTip = null;
      // http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivsdebugger2.createdatatip.aspx
      // http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivsenhanceddatatip.aspx
      // http://msdn.microsoft.com/en-us/vsx/aa479784.aspx
      if( _ShellDebugger2.CreateDataTip(expression, 0, out dataTip) != VSConstants.S_OK || dataTip == null )
        return false;

      // The tip's owner is the IDE's main window handle. It is placed 5 units right of and below
      // the given point, with a fixed 10 by 10 rectangle.
      IntPtr window = CodeRush.IDE.Handle;
      var ptNearPosition = new[] { new POINT() };
      ptNearPosition[0].x = Convert.ToInt32(point.X) + 5;
      ptNearPosition[0].y = Convert.ToInt32(point.Y) + 5;
      var rcDataTip = new[] { new RECT() };
      rcDataTip[0].bottom = 10;
      rcDataTip[0].left = 0;
      rcDataTip[0].right = 10;
      rcDataTip[0].top = 0;

      if( dataTip.Show(window, ptNearPosition, rcDataTip) != VSConstants.S_OK )
        return false;

      return true;
    }

    /// <summary>
    /// The three lookups below delegate to the active context and return null when there is none.
    /// </summary>
    public IRuntimeValue GetCachedArgumentValue(string name) {
      if( this._ActiveContext == null )
        return null;
      return this._ActiveContext.GetCachedArgumentValue(name);
    }

    public IRuntimeValue GetCachedLocalValue(string name) {
      if( this._ActiveContext == null )
        return null;
      return this._ActiveContext.GetCachedLocalValue(name);
    }

    public IRuntimeValue GetVariableValue(string name) {
      if( this._ActiveContext == null )
        return null;
      return this._ActiveContext.GetVariableValue(name);
    }

    /// <summary>
    /// CanCallToString and UseClrTypeNames are always set. For example, evaluateSideEffects true
    /// and skipQuotes false gives CanCallToString, UseClrTypeNames and AllowSideEffects.
    /// </summary>
    public IEvaluationResult EvaluateExpression(string code, bool evaluateSideEffects, bool skipQuotes) {
      if( this._ActiveContext == null )
        return null;

      EvaluationOptions options = EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames;

      if( evaluateSideEffects )
        options |= EvaluationOptions.AllowSideEffects;

      if( skipQuotes )
        options |= EvaluationOptions.NoQuotes;

      return this._ActiveContext.EvaluateExpression(code, options);
    }

    /// <summary>
    /// No code changes are applied; the result is always false.
    /// </summary>
    public bool ApplyCodeChanges() {
      return false;
    }

    /// <summary>
    /// In design mode the breakpoint is toggled without a condition. While debugging, the condition
    /// limits it to the active thread, for example "ThreadId == 5", or is empty when there is no
    /// active thread. In other modes nothing happens.
    /// </summary>
    public void ToggleTempBreakpoint(int line, int offset) {
      if( CodeRush.Debugger.InDesignMode ) {
        CodeRush.Breakpoint.Toggle(line, offset, "", "", dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue, 0, dbgHitCountType.dbgHitCountTypeNone, true, "", "$CodeRushTempBreakpoint$");
        return;
      }
      else if( CodeRush.Debugger.InBreakMode || CodeRush.Debugger.InRunMode ) {
        string condition = CodeRush.Debugger.ActiveThread != null ? ("ThreadId == " + CodeRush.Debugger.ActiveThread.ID) : String.Empty;
        CodeRush.Breakpoint.Toggle(line, offset, condition, "", dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue, 0, dbgHitCountType.dbgHitCountTypeNone, true, "", "$CodeRushTempBreakpoint$");
        return;
      }
    }

    /// <summary>
    /// Deletes every breakpoint carrying the temporary tag that ToggleTempBreakpoint assigns.
    /// </summary>
    public void RemoveTempBreakpoints() {
      foreach( Breakpoint2 tempBreakpoint in CodeRush.Breakpoint.Where(b => b.Tag == "$CodeRushTempBreakpoint$") ) {
        tempBreakpoint.Delete();
      }
    }

    #endregion
  }
}
