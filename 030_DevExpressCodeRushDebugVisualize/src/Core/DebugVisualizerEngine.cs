/*
 * Tracks a debugging session and turns each change of the current statement into a processed
 * debugger context. StartAsync creates the per-session caches and subscribes to debugger and host
 * events, and Stop undoes both. On each statement change the engine works out whether a scope was
 * left, keeps a stack of traced scopes in step with tracepoint messages, and clears cached values
 * for any scope left. It then runs every imported context processor in turn and raises
 * ContextProcessed with their collected results. Initialize sorts the processors, which fixes the
 * order they run in.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Platform.Breakpoints;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	/// <summary>
	/// Created and filled in through MEF composition; the Import properties below are set by the
	/// container, not by this class.
	/// </summary>
	[Export(typeof(IDebugVisualizerEngine))]
	class DebugVisualizerEngine : IDebugVisualizerEngine {
		/// <summary>
		/// Holds the most recently constructed engine, set in the constructor.
		/// </summary>
		public static DebugVisualizerEngine Instance;

		/// <summary>
		/// Tag put on every tracepoint this engine inserts, so RemoveScopeTracingBreakpoints can
		/// delete them all at once.
		/// </summary>
		const string STR_ScopeTracing = "$ Scope Tracing $";
		/// <summary>
		/// Tracepoint message prefixes; OnDebuggerMessage matches incoming messages against these,
		/// followed by a scope id.
		/// </summary>
		const string STR_DVLeavingScope = "DV: Leaving scope ";
		const string STR_DVEnteringScope = "DV: Entering scope ";

		/// <summary>
		/// These four caches exist only between StartAsync and Stop; Stop sets them to null, and
		/// OnScopeLeft uses them without null checks.
		/// </summary>
		LocalsCache localsCache;
		ArgumentsCache argumentsCache;
		ExpressionTreeCache expressionsCache;
		DeclarationsCache declarationsCache;
		/// <summary>
		/// Context of the last processed statement, which serves as the previous context for the
		/// next one.
		/// </summary>
		IDebuggerContext activeContext;
		/// <summary>
		/// Set by host commands or tracepoint messages that leave a scope, and read and reset on
		/// the next statement change. It stays set if that handler returns early.
		/// </summary>
		bool leavingScope = false;
		/// <summary>
		/// Set when the debug session ends, so the following exit from break mode is reported as
		/// Stopped rather than Continued.
		/// </summary>
		bool sessionDestroyed = false;
		/// <summary>
		/// Scopes currently being traced, with the innermost on top. It can hold real scopes and
		/// sentinel entries pushed from "entering scope" messages.
		/// </summary>
		Stack<IDebugScope> tracingScopes = new Stack<IDebugScope>();

		public DebugVisualizerEngine() {
			Instance = this;
		}

		[Import] public IDebuggerEventsListener DebugEvents { get; set; }
		[Import] public IHostEvents HostEvents { get; set; }
		[Import] public IDebuggerServices DebuggerService { get; set; }
		[Import] public IBreakpointServices BreakpointService { get; set; }
		[Import] public IActiveContextServices ActiveContextService { get; set; }
		[Import] public ITextDocumentServices DocumentService { get; set; }
		[Import] public IDebugVisualizerOutput Output { get; set; }
		[ImportMany] public MetadataOrderedList<IDebuggerContextProcessor> ContextProcessors { get; set; }
		
		public bool IsRunning { get; private set; }

		public event EventHandler<DebuggerExitBreakModeEventArgs> ExitBreakMode;
		public event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;

		public void Initialize() {
			// Sorting relies on the metadata order, and ProcessContextAsync runs processors in
			// this sorted order, so call this before processing starts.
			ContextProcessors.Sort();
		}
		/// <summary>
		/// A second call while running does nothing. When the debugger is already active, any
		/// context kept from an earlier Stop(false) is processed again right away.
		/// </summary>
		public async Task StartAsync(bool debuggerStarted) {
			if (IsRunning) return;

			IsRunning = true;
			localsCache = new LocalsCache();
			argumentsCache = new ArgumentsCache();
			expressionsCache = new ExpressionTreeCache();
			declarationsCache = new DeclarationsCache();
			DebugEvents.CurrentStatementChanged += DebuggerListener_OnCurrentStatementChanged;
			DebugEvents.DebuggerMessage += OnDebuggerMessage;
			DebugEvents.DebuggerException += OnDebuggerException;
			DebugEvents.ExitBreakMode += DebuggerListener_OnExitBreakMode;
			DebugEvents.SessionDestroyed += DebuggerListener_OnSessionDestroyed;
			HostEvents.SetNextStatementExecuting += OnSetNextStatementExecuting;
			HostEvents.CommandCausingLeaveScopeExecuting += OnCommandCausingLeaveScopeExecuting;
			HostEvents.CommandNotCausingLeaveScopeExecuting += OnCommandNotCausingLeaveScopeExecuting;

			HostEvents.Start();
			if (DebuggerService.InRunMode || DebuggerService.InBreakMode) {
				if (activeContext != null)
					await ProcessContextAsync(ContextProcessingReason.EnterContext, activeContext, false, false).ConfigureAwait(false);
			}
		}
		/// <summary>
		/// A host command that does not leave the scope cancels an earlier leaving signal.
		/// </summary>
		void OnCommandNotCausingLeaveScopeExecuting(object sender, EventArgs e) {
			leavingScope = false;
		}
		/// <summary>
		/// Set Next Statement may move execution out of the current scope, so the next statement
		/// change is treated as leaving.
		/// </summary>
		void OnSetNextStatementExecuting(object sender, EventArgs e) {
			leavingScope = true;
		}
		void OnCommandCausingLeaveScopeExecuting(object sender, EventArgs e) {
			try {
				if (activeContext == null)
					return;

				IDebugScope currentScope = activeContext.Scope;
				// The scope is popped only when it is on top. This keeps the stack aligned when
				// the command leaves the innermost traced scope.
				if (tracingScopes.Count > 0 && object.Equals(tracingScopes.Peek(), currentScope))
					tracingScopes.Pop();
				OnScopeLeft(currentScope);
				leavingScope = true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Unsubscribes and drops the caches before ResetState. As a result, ResetState's
		/// declarations clear is skipped here and only the processors are cleaned up.
		/// </summary>
		public void Stop(bool debuggerStopped) {
			if (!IsRunning) return;

			DebugEvents.CurrentStatementChanged -= DebuggerListener_OnCurrentStatementChanged;
			DebugEvents.DebuggerMessage -= OnDebuggerMessage;
			DebugEvents.DebuggerException -= OnDebuggerException;
			DebugEvents.ExitBreakMode -= DebuggerListener_OnExitBreakMode;
			DebugEvents.SessionDestroyed -= DebuggerListener_OnSessionDestroyed;
			HostEvents.SetNextStatementExecuting -= OnSetNextStatementExecuting;
			HostEvents.CommandCausingLeaveScopeExecuting -= OnCommandCausingLeaveScopeExecuting;
			HostEvents.CommandNotCausingLeaveScopeExecuting -= OnCommandNotCausingLeaveScopeExecuting;
			expressionsCache = null;
			localsCache = null;
			argumentsCache = null;
			declarationsCache = null;
			HostEvents.Stop();

			// Only a real debugger stop disposes and forgets the active context. Otherwise the
			// context is kept so StartAsync can process it again.
			if (debuggerStopped) {
				activeContext?.CallStack?.Dispose();
				activeContext = null;
			}

			ResetState();
			tracingScopes.Clear();
			RemoveScopeTracingBreakpoints();

			IsRunning = false;
		}
		/// <summary>
		/// Example: previous null and current null gives NoScope, previous null gives
		/// SteppedIntoScope, and current null or an explicit leave gives SteppedOutScope. A current
		/// scope that differs from the previous one, without a leave, counts as SteppedIntoScope,
		/// for example a call into another method.
		/// </summary>
		DebugScopeChange CalculateScopeChange(IDebugScope scope, IDebugScope previousScope, bool leftPreviousScope) {
			if (previousScope == null && scope == null)
				return DebugScopeChange.NoScope;
			if (previousScope == null)
				return DebugScopeChange.SteppedIntoScope;
			if (scope == null || leftPreviousScope)
				return DebugScopeChange.SteppedOutScope;

			return scope.Equals(previousScope) ? DebugScopeChange.SameScope : DebugScopeChange.SteppedIntoScope;
		}
		/// <summary>
		/// activeContext is replaced before the null check, so passing null clears the active
		/// context without raising ContextProcessed.
		/// </summary>
		async Task ProcessContextAsync(ContextProcessingReason reason, IDebuggerContext context, bool leavingPreviousScope, bool leavingPreviousNestedScope) {
			var previousContext = activeContext;
			activeContext = context;
			if (context == null) return;

			Output.WriteProcessingContext(context.CurrentStatementLineSpan, reason);

			// calculate debug scope changes
			var scopeChange = CalculateScopeChange(context.Scope, previousContext?.Scope, leavingPreviousScope);
			// Nested scopes use the same leave rules as outer scopes, with their own leave flag.
			var nestedScopeChange = CalculateScopeChange(context.NestedScope, previousContext?.NestedScope, leavingPreviousNestedScope);

			// process context
			var args = new DebuggerContextProcessedEventArgs(context, reason, previousContext, scopeChange, nestedScopeChange);
			// Processors are awaited one after another. A failing processor adds a null result and
			// the rest still run.
			foreach (var processor in ContextProcessors) {
				var result = await ExecuteAndProfileProcessorAsync(processor.Value, previousContext, context, scopeChange, nestedScopeChange).ConfigureAwait(false);
				args.Add(result);
			}
			OnContextProcessed(args);
		}
		/// <summary>
		/// Exceptions are logged with file, span and node, and turned into a null result so the
		/// caller's loop continues.
		/// </summary>
		async Task<DebuggerContextProcessingResult> ExecuteAndProfileProcessorAsync(IDebuggerContextProcessor processor, IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange) {
			try {
				return await processor.ProcessContextAsync(previousContext, context, scopeChange, nestedScopeChange).ConfigureAwait(false);
			}
			catch (Exception ex) {
				string message = $"Failed to run {processor.Name} processor for {context.TextDocument?.FilePath} <{context.CurrentStatementLineSpan}>. ActiveNode = {context.ActiveNode}";
				Log.SendException(message, ex);
				return null;
			}
		}
		/// <summary>
		/// Same as the overload above, but it calls ReprocessContextAsync on the unchanged context.
		/// </summary>
		async Task<DebuggerContextProcessingResult> ExecuteAndProfileProcessorAsync(IDebuggerContextProcessor processor, IDebuggerContext context) {
			try {
				return await processor.ReprocessContextAsync(context).ConfigureAwait(false);
			}
			catch (Exception ex) {
				string message = $"Failed to reprocess {processor.Name} for {context.TextDocument?.FilePath} <{context.CurrentStatementLineSpan}>. ActiveNode = {context.ActiveNode}";
				Log.SendException(message, ex);
				return null;
			}
		}
		void OnContextProcessed(DebuggerContextProcessedEventArgs e) {
			ContextProcessed?.Invoke(this, e);
		}
		void OnExitBreakMode(DebuggerExitBreakModeEventArgs e) {
			ExitBreakMode?.Invoke(this, e);
		}
		/// <summary>
		/// Uses a null-conditional call because the declarations cache is null outside a running
		/// session.
		/// </summary>
		public void ResetState() {
			declarationsCache?.Clear();
			foreach (var processor in ContextProcessors) {
				processor.Value.CleanUp();
			}
		}
		public bool ApplyCodeChanges() {
			return false;
		}
		/// <summary>
		/// A debugger exception drops all scope tracing tracepoints.
		/// </summary>
		void OnDebuggerException(object sender, DebuggerExceptionEventArgs ea) {
			try {
				RemoveScopeTracingBreakpoints();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		void OnDebuggerMessage(object sender, DebuggerMessageEventArgs ea) {
			try {
				// Example: with a non-sentinel scope of id 7 on top, "DV: Leaving scope 7" pops
				// it, flags leaving and clears its cached values. A sentinel with a matching id is
				// only popped, and a message for any other scope is ignored.
				if (ea.Message.StartsWith(STR_DVLeavingScope)) {
					if (tracingScopes.Count == 0) return;

					var scope = tracingScopes.Peek();
					// if scope is sentinel, and message is from unknown scope, there might be a problem - do not pop, maybe we leave the scope already 
					// leave the scope - scope is not sentinel, message is from this scope, pop and tell that we are leaving scope
					if (!scope.IsSentinel && ea.Message.StartsWith(STR_DVLeavingScope + scope.Id)) {
						leavingScope = true;
						tracingScopes.Pop();
						OnScopeLeft(scope);
					}
					else if (scope.IsSentinel && ea.Message.StartsWith(STR_DVLeavingScope + scope.Id))
						tracingScopes.Pop();
				}
				else if (ea.Message.StartsWith(STR_DVEnteringScope)) {
					// The id is the text after the prefix with trailing whitespace trimmed. For
					// example, "DV: Entering scope 7" followed by a line break gives the id "7".
					tracingScopes.Push(new SentinelScope(ea.Message.Substring(STR_DVEnteringScope.Length).TrimEnd()));
				}
			}
			catch (Exception ex) {
				Log.SendException($"Exception when handling \"{ea.Message}\" debugger message", ex);
			}
		}
		private void DebuggerListener_OnSessionDestroyed(object sender, EventArgs e) {
			sessionDestroyed = true;
		}
		private void DebuggerListener_OnExitBreakMode(object sender, EventArgs e) {
			try {
				// The flag is consumed here, so only the first exit after a destroyed session
				// reports Stopped.
				if (sessionDestroyed)
					OnExitBreakMode(DebuggerExitBreakModeEventArgs.Stopped);
				else
					OnExitBreakMode(DebuggerExitBreakModeEventArgs.Continued);
				sessionDestroyed = false;
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		async void DebuggerListener_OnCurrentStatementChanged(object sender, DebuggerStatementChangedEventArgs e) {
			try {
				bool wasLeavingScope = leavingScope;
				bool wasLeavingNestedScope = leavingScope;
				var frame = e.CallStack.FirstFrame;
				if (frame is null)
					return;
				// A null language falls back to an empty name. Frames with no registered analyzer
				// are ignored.
				CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(frame.Language ?? string.Empty);
				if (analyzer == null) return;

				string sourceFileName = frame.SourceFileName;
				var textDocument = GetTextDocument(sourceFileName);
				var document = textDocument?.GetCodeAnalysisDocument();
				// Both the text document and its code analysis document are needed to build the
				// context, so a missing one stops processing of this statement.
				if (document == null || textDocument == null) return;

				var context = new DebuggerContext(e.CallStack, localsCache, argumentsCache, expressionsCache, declarationsCache, document, textDocument, analyzer);
				// Cleared only after a context was built, so an early return above keeps the leave
				// signal for the next statement change.
				leavingScope = false;

				ContextProcessingReason reason = ContextProcessingReason.EnterContext;
				// The previous scope counts as left only if the previous statement span contains
				// that scope's end trace position. A flag or a changed scope alone is not enough.
				if ((wasLeavingScope || IsActiveScopeChanged(context)) && activeContext != null) {
					var scope = activeContext.Scope;
					if (scope != null && activeContext.CurrentStatementLineSpan.Contains(scope.EndTraceLine, scope.EndTraceColumn)) {
						if (tracingScopes.Count > 0 && object.Equals(tracingScopes.Peek(), scope))
							tracingScopes.Pop();
						OnScopeLeft(scope);
						wasLeavingScope = true;
					}
				}
				// if the top scope is sentinel and its id equals the hit scope, remove the matching scopes down to the sentinel scope
				if (tracingScopes.Count > 0) {
					var topScope = tracingScopes.Peek();
					if (topScope.IsSentinel && context.Scope != null && topScope.Id == context.Scope.Id) {
						// Example: with the stack, from top down, holding [sentinel A, A, A],
						// count is 2. The loop pops the sentinel and one A, then stops with count
						// 0, leaving [A]. The error is logged when fewer matching entries sit on
						// top than the count found.
						int count = tracingScopes.Count(scope => !scope.IsSentinel && scope.Id == topScope.Id);
						while (tracingScopes.Count > 0 && count > 0 && tracingScopes.Peek().Id == topScope.Id) {
							tracingScopes.Pop();
							count--;
						}
						if (count > 0)
							Log.SendError("DV: Sentinel scopes count mismatch");
					}
				}
				// The current scope is pushed only when there is one and it is not already on top,
				// so repeated steps within one scope do not grow the stack.
				if (context.Scope != null && (tracingScopes.Count == 0 || !object.Equals(tracingScopes.Peek(), context.Scope)))
					tracingScopes.Push(context.Scope);

				// Tracepoints from the previous stop are removed on every statement change.
				RemoveScopeTracingBreakpoints();

				await ProcessContextAsync(reason, context, wasLeavingScope, wasLeavingNestedScope).ConfigureAwait(false);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Opens the document for the frame's source file through the text document service.
		/// </summary>
		ITextDocument GetTextDocument(string sourceFileName) {
			return DocumentService.Open(sourceFileName);
		}
		/// <summary>
		/// Drops every cached local, argument, expression tree and declaration tied to the scope. A
		/// null scope is ignored.
		/// </summary>
		void OnScopeLeft(IDebugScope scope) {
			if (scope == null) return;

			localsCache.Clear(scope);
			argumentsCache.Clear(scope);
			expressionsCache.ClearExpressionTrees(scope);
			declarationsCache.Clear(scope);
		}
		/// <summary>
		/// Returns false when the new context has no scope, and true when only the old one lacks a
		/// scope.
		/// </summary>
		bool IsActiveScopeChanged(IDebuggerContext newContext) {
			if (newContext?.Scope == null) return false;
			if (activeContext?.Scope == null) return true;
			return !newContext.Scope.Equals(activeContext.Scope);
		}
		void RemoveScopeTracingBreakpoints() {
			BreakpointService.DeleteAllTagged(STR_ScopeTracing);
		}
		void InsertScopeTracingBreakpoints(IDebugScope scope) {
			foreach (var tracingScope in tracingScopes) {
				if (!scope.IsSentinel) {
					InsertScopeTracingTracepointFor(tracingScope.TextDocument.FilePath, tracingScope.StartTraceLine, tracingScope.StartTraceColumn, STR_DVEnteringScope + scope.Id);
					InsertScopeTracingTracepointFor(tracingScope.TextDocument.FilePath, tracingScope.EndTraceLine, tracingScope.EndTraceColumn, STR_DVLeavingScope + scope.Id);
				}
			}
		}
		void InsertScopeTracingTracepointFor(string fileName, int line, int column, string message) {
			BreakpointService.InsertTracepoint(fileName, line, column, message, STR_ScopeTracing);
		}
		/// <summary>
		/// Reruns every processor on the unchanged active context. Previous and current are the
		/// same context, so the scope changes come out as SameScope, or NoScope when there is no
		/// scope.
		/// </summary>
		public async Task ReprocessCurrentContext() {
			var context = activeContext;
			if (context == null) return;

			Output.WriteProcessingContext(context.CurrentStatementLineSpan, ContextProcessingReason.ReprocessContext);

			// calculate debug scope changes
			var scopeChange = CalculateScopeChange(context.Scope, context.Scope, false);
			var nestedScopeChange = CalculateScopeChange(context.NestedScope, context.NestedScope, false);

			// process context
			var args = new DebuggerContextProcessedEventArgs(context, ContextProcessingReason.ReprocessContext, context, scopeChange, nestedScopeChange);
			foreach (var processor in ContextProcessors) {
				var result = await ExecuteAndProfileProcessorAsync(processor.Value, context).ConfigureAwait(false);
				args.Add(result);
			}
			OnContextProcessed(args);
		}
		/// <summary>
		/// The value lookups below return a completed null result when no context is active, and
		/// otherwise forward to the active context.
		/// </summary>
		public Task<IRuntimeValue> GetCachedArgumentValue(string name) {
			if (activeContext == null) return Task.FromResult((IRuntimeValue)null);
			return activeContext.GetCachedArgumentValueAsync(name);
		}
		public Task<IRuntimeValue> GetCachedLocalValue(string name) {
			if (activeContext == null) return Task.FromResult((IRuntimeValue)null);
			return activeContext.GetCachedLocalValueAsync(name);
		}
		public Task<IRuntimeValue> GetVariableValue(string name) {
			if (activeContext == null) return Task.FromResult((IRuntimeValue)null);
			return activeContext.GetVariableValueAsync(name);
		}
		public Task<IEvaluationResult> EvaluateExpression(string code, EvaluationOptions options) {
			if (activeContext == null) return Task.FromResult((IEvaluationResult)null);
			return activeContext.EvaluateExpressionAsync(code, options);
		}
		/// <summary>
		/// Passes the point's X and Y straight to the debugger service.
		/// </summary>
		public bool ShowDataTip(string expressionCode, Point point) {
			return DebuggerService.ShowDataTip(expressionCode, point.X, point.Y);
		}
	}
}
