/*
 * Drives the inline value adornments shown in the editor while debugging, and formats runtime
 * values for them. InitializeService hooks debugger, options, font, theme, document and
 * performance-tip events. Start creates a VisualInfoCache and starts the engine; Stop unhooks and
 * clears everything again. Each processed break context is handled on the WPF dispatcher:
 * adornments of the previous scope are removed, a new update is computed from the cache, and
 * UpdateElementAdornments posts it to the views. The handlers share lastProcessedContext,
 * visualsCache, currentSpans, shownOverlappingValues and decoratedDocuments, and a null
 * visualsCache means the visualizer is stopped.
 */
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Foundation.LineTransformations;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	/// <summary>
	/// Exported under both interfaces, so MEF fills the Import and ImportMany properties after the
	/// constructor has run.
	/// </summary>
	[Export(typeof(IService))]
	[Export(typeof(IDebugVisualizerService))]
	class DebugVisualizerService : IDebugVisualizerService, IService {
		/// <summary>
		/// Set by the constructor, so it refers to the most recently constructed instance.
		/// </summary>
		public static IDebugVisualizerService Instance;
		public DebugVisualizerService() {
			Instance = this;
		}
		/// <summary>
		/// Documents whose TextBuffer.Changed is hooked to TextBuffer_Changed. The set keeps that
		/// to one subscription per document, and Stop unhooks every entry before clearing it.
		/// </summary>
		HashSet<ITextDocument> decoratedDocuments = new HashSet<ITextDocument>();
		[ImportMany] public List<IRuntimeValueDisplayTextProvider> RuntimeValueDisplayTextProviders { get; set; }
		[ImportMany] public List<IRuntimeValueDisplayTextFormatter> RuntimeValueDisplayTextFormatters { get; set; }
		[Import] public Options.IOptionsProvider OptionsProvider { get; set; }
		[Import] public IDebugVisualizerOutput Output { get; set; }
		[Import]
		internal IAdornmentServices adornmentServices { get; set; }
		/// <summary>
		/// Handlers copy this into a local before use, because Start and Stop reset it to null. It
		/// is assigned only at the end of a successful context processing.
		/// </summary>
		IDebuggerContext lastProcessedContext;
		[Import]
		internal ILineTransformationServices lineTransformationServices { get; set; }
		[Import]
		internal ITextClassificationEngine textClassificationService { get; set; }
		/// <summary>
		/// Created in Start and set to null in Stop. Methods that find it null return null updates,
		/// which UpdateElementAdornments ignores.
		/// </summary>
		VisualInfoCache visualsCache;
		[Import]
		internal ITextDocumentServices documentServices { get; set; }
		public IEvaluationEngine EvaluationEngine { get; set; }
		[Import]
		public IDebuggerServices DebuggerService { get; set; }
		[Import]
		internal IPerformanceTipServices performanceTipService { get; set; }
		[Import]
		internal IDebugVisualizerEngine debugVisualizerEngine { get; set; }
		[Import]
		internal IExpressionVisualizerEngine expressionVisualizerEngine { get; set; }
		/// <summary>
		/// The animation returned by the most recent ApplyTo. StopAnimation and IsUpdatingValues
		/// check its IsPending.
		/// </summary>
		ILineTransformationAnimation lastAnimation;
		/// <summary>
		/// True while hidden or overlapping values are forced visible. It is cleared whenever the
		/// expression visualizer is closed, and on any context processing other than a reprocess.
		/// </summary>
		bool shownOverlappingValues;
		CurrentSpans currentSpans = new CurrentSpans();
		/// <summary>
		/// Started after a text edit in TextBuffer_Changed, and stopped by the next edit, the next
		/// processed context or Stop.
		/// </summary>
		DispatcherTimer timerEnC = new DispatcherTimer();
		[Import] public IVisualInfoFactory VisualInfoFactory { get; set; }


		#region IService implementation
		string IService.Name { get { return "Debug Visualizer"; } }
		/// <summary>
		/// Removes exactly the handlers that InitializeService adds, so the two lists must be kept
		/// in step.
		/// </summary>
		void IService.FinalizeService() {
			DebuggerService.DebuggerStarted -= DebuggerStarted;
			DebuggerService.DebuggerStopped -= DebuggerStopped;
			OptionsProvider.GeneralOptionsChanged -= OptionsProvider_GeneralOptionsChanged;
			OptionsProvider.HostOptions.EditorFontChanged -= EditorFontChanged;
			debugVisualizerEngine.ExitBreakMode -= DebugEngine_ExitBreakMode;
			debugVisualizerEngine.ContextProcessed -= DebugEngine_ContextProcessed;
			documentServices.TextDocumentUnregistered -= DocumentServices_TextDocumentUnregistered;
			performanceTipService.PerformanceTipChanged -= PerformanceTipService_PerformanceTipChanged;
			UIThemeHolder.Instance.ThemeChanged -= ThemeChanged;
		}
		void IService.InitializeService() {
			DebuggerService.DebuggerStarted += DebuggerStarted;
			DebuggerService.DebuggerStopped += DebuggerStopped;
			OptionsProvider.GeneralOptionsChanged += OptionsProvider_GeneralOptionsChanged;
			OptionsProvider.HostOptions.EditorFontChanged += EditorFontChanged;
			debugVisualizerEngine.ExitBreakMode += DebugEngine_ExitBreakMode;
			debugVisualizerEngine.ContextProcessed += DebugEngine_ContextProcessed;
			documentServices.TextDocumentUnregistered += DocumentServices_TextDocumentUnregistered;
			performanceTipService.PerformanceTipChanged += PerformanceTipService_PerformanceTipChanged;
			UIThemeHolder.Instance.ThemeChanged += ThemeChanged;
			// The engine is initialized only after every handler is attached.
			debugVisualizerEngine.Initialize();
		}
		void IService.ServicesInitialized() {
		}
		void IService.ServicesFinalized() {
		}
		#endregion IService implementation
		/// <summary>
		/// Disabling stops with debuggerStopped false, so the views get a fresh layout. Enabling
		/// restarts only while the debugger is running or at a break. Start and Stop both return at
		/// once if the engine is already in the requested state.
		/// </summary>
		private void OptionsProvider_GeneralOptionsChanged(object sender, OptionsChangedEventArgs e) {
			try {
				if (!OptionsProvider.GeneralOptions.Enabled)
					Stop(false);
				else {
					if (DebuggerService.InRunMode || DebuggerService.InBreakMode)
						Start(false);
				}
				LogEvent(OptionsProvider.GeneralOptions.Enabled ? "Options_DVEnabled" : "Options_DVDisabled");
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void ThemeChanged(object sender, EventArgs e) {
			try {
				// Drops the cached painted characters so that later painting builds them again
				// instead of reusing them.
				FlyweightFormattedTextPainter<UI.RepeatedCode>.ClearCharactersCache();
				if (!debugVisualizerEngine.IsRunning)
					return;
				// repaint adornments without re-calculating them
				InvalidateExistingAdornments();
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// Rather than recompute now, it waits for the first view's next LayoutChanged, when the
		/// view has laid out again after the font change, and recomputes there.
		/// </summary>
		private void EditorFontChanged(object sender, EventArgs e) {
			try {
				FlyweightFormattedTextPainter<UI.RepeatedCode>.ClearCharactersCache();
				IDebuggerContext context = lastProcessedContext;
				if (!debugVisualizerEngine.IsRunning || context == null)
					return;
				IEnumerable<ITextView> views = context.TextDocument?.GetAllViews();
				if (views == null || !views.Any())
					return;
				views.First().LayoutChanged += TextView_LayoutChanged;
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void TextView_LayoutChanged(object sender, EventArgs e) {
			try {
				ITextView textView = (ITextView)sender;
				// Unsubscribes itself, so each font change triggers one recompute.
				textView.LayoutChanged -= TextView_LayoutChanged;
				IDebuggerContext context = lastProcessedContext;
				if (!debugVisualizerEngine.IsRunning || context == null)
					return;
				// Passes canUseLineAnimations false, which makes UpdateElementAdornments apply
				// LineTransformOptions.None.
				VisualInfoUpdate update = CalculateVisualInfoUpdate(context.Scope, textView, shownOverlappingValues || expressionVisualizerEngine.IsActiveInCurrentView, null);
				UpdateElementAdornments(context.TextDocument, update, null, context.CurrentStatementLineSpan, false);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void DebuggerStopped(object sender, EventArgs e) {
			try {
				bool optionsEnabled = OptionsProvider.GeneralOptions.Enabled;
				LogEvent($"Stopped_DV{(optionsEnabled ? "Enabled" : "Disabled")}");
				Stop(true);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void DebuggerStarted(object sender, EventArgs e) {
			try {
				bool optionsEnabled = OptionsProvider.GeneralOptions.Enabled;
				LogEvent($"Started_DV{(optionsEnabled ? "Enabled" : "Disabled")}");
				if (optionsEnabled)
					Start(true);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void LogEvent(string eventName) {
			try {
				EventTrackerHelper.SendWithDocumentInfo($"Debugger_{eventName}");
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// Recomputes using the visuals supplied by the expression visualizer, and passes the
		/// expanded or collapsed node so ApplyTo can animate around it. Missing document, views or
		/// scope leave the adornments untouched.
		/// </summary>
		private void ExpressionVisualizerEngine_AdornmentsChanged(object sender, ExpressionVisualizerEventArgs e) {
			ITextDocument textDocument = e.TextDocument;
			if (textDocument == null)
				return;
			IEnumerable<ITextView> views = textDocument.GetAllViews();
			if (views == null || !views.Any())
				return;
			IDebugScope scope = e.Scope;
			if (scope == null)
				return;
			VisualInfoUpdate update = CalculateVisualInfoUpdate(scope, views.First(), shownOverlappingValues || expressionVisualizerEngine.IsActiveInCurrentView, e.Visuals);
			UpdateElementAdornments(e.TextDocument, update, e.ExpandedOrCollapsedNode, e.StatementLineSpan);
		}
		private void DebugEngine_ExitBreakMode(object sender, DebuggerExitBreakModeEventArgs e) {
			try {
				CloseExpressionVisualizer(e.DebuggerStopped, false);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// The body is posted to the WPF application dispatcher with BeginInvoke and runs later, on
		/// the UI thread. Failures are logged together with the processing reason.
		/// </summary>
		private void DebugEngine_ContextProcessed(object sender, DebuggerContextProcessedEventArgs e) {
			Action action = () => {
				try {
					ITextDocument textDocument = e.TextDocument;
					if (textDocument == null)
						return;
					ITextView textView = textDocument.GetAllViews()?.FirstOrDefault();
					if (textView == null)
						return;
					IDebugScope scope = e.Scope;
					if (scope == null)
						return;
					timerEnC.Stop();
					VisualInfoUpdate update = null;
					// On a scope change the old scope's adornments are removed. leavingScope is
					// true only when the change is SteppedOutScope.
					if (e.ScopeChange != DebugScopeChange.SameScope) {
						CloseExpressionVisualizer(true, true);
						currentSpans.Clear();
						update = RemoveAllScopeAdornments(e.PreviousScope, e.ScopeChange == DebugScopeChange.SteppedOutScope);
					}
					RegisterDocument(textDocument);
					// Forced-visible values survive only a reprocess of the same context. For
					// example, true with reason ReprocessContext stays true; any other reason
					// gives false.
					shownOverlappingValues = shownOverlappingValues && e.Reason == ContextProcessingReason.ReprocessContext;
					currentSpans.AddStatementSpan(e.StatementSpan, e.StatementLineSpan);
					currentSpans.ArgumentsSpan = e.ArgumentsSpan;
					VisualInfoUpdate newUpdate = CalculateVisualInfoUpdate(scope, textView, shownOverlappingValues, e.VisualInfos);
					// When the previous scope is in the same document and a new update exists, the
					// removal is merged into it so one ApplyTo does both. Otherwise the removal is
					// applied separately to the previous document, at the last context's statement
					// line.
					if (update != null) {
						if (e.PreviousScope.TextDocument == textDocument && newUpdate != null)
							newUpdate.Add(update);
						else
							UpdateElementAdornments(e.PreviousScope.TextDocument, update, null, lastProcessedContext?.CurrentStatementLineSpan ?? default(LinePositionSpan));
					}
					UpdateElementAdornments(textDocument, newUpdate, null, e.StatementLineSpan);
					expressionVisualizerEngine.RegisterCurrentContext(e.Scope, e.Evaluator, e.StatementSpan, e.StatementLineSpan, e.ExpressionTrees);
					// Stored last, so an exception above leaves the previous context in place.
					lastProcessedContext = e.Context;
				} catch (Exception ex) { Log.SendException($"Context processed because of {e.Reason}", ex); }
			};
			System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
		}
		private void TimerEditAndContinue_Tick(object sender, EventArgs e) {
			timerEnC.Stop();
		}
		/// <summary>
		/// Edits in any document other than the last context's document are ignored, as are
		/// notifications with no changes.
		/// </summary>
		private void TextBuffer_Changed(object sender, TextBufferChangedEventArgs e) {
			try {
				var textBuffer = (ITextBuffer)sender;
				IDebuggerContext context = lastProcessedContext;
				if (textBuffer == null || !e.Changes.Any() || (context != null && textBuffer != context.TextDocument.TextBuffer))
					return;
				timerEnC.Stop();
				CloseExpressionVisualizer(false, false);
				TextSpan changedSpan = default;
				ITextChange change = e.Changes.First();
				// Picks one span for the first change. If both spans are set, the new span wins
				// when it contains the old one. For example, replacing [10,12) with [10,15) gives
				// [10,15). Otherwise whichever span is non-default is used.
				if (change.NewSpan != default && change.OldSpan != default) {
					changedSpan = change.NewSpan.Contains(change.OldSpan) ? change.NewSpan : change.OldSpan;
				} else if (change.NewSpan == default) {
					changedSpan = change.OldSpan;
				} else if (change.OldSpan == default) {
					changedSpan = change.NewSpan;
				}
				// -1 means the line is unknown; it is passed to ApplyTo as null.
				int changedLineNumber = -1, changedColumnNumber = 0;
				// Converts to a line only when the start lies inside the buffer.
				if (changedSpan != default && changedSpan.Start >= 0 && changedSpan.Start < textBuffer.Length)
					textBuffer.GetLineAndCharacterFromPosition(changedSpan.Start, out changedLineNumber, out changedColumnNumber);
				TextSpan activeSpan = currentSpans.ActiveSpan;
				// check whether this span is within the visible statement (there can be other debugger text markers in the same document)
				LineTransformOptions options = LineTransformOptions.ApplyImmediately;
				if (OptionsProvider.GeneralOptions.AnimateLineTransformations)
					options |= LineTransformOptions.UseAnimation;
				VisualInfoUpdate update = null;
				// If the edit touches the active statement or arguments span, the document's
				// adornments are removed with a default except span. Otherwise the active line
				// span is passed as the exception.
				if (activeSpan.Contains(changedSpan.Start) || activeSpan.Contains(changedSpan.End)) {
					// this change is within the visible statement or arguments
					update = RemoveAllDocumentAdornments(context.TextDocument, default);
				} else {
					update = RemoveAllDocumentAdornments(context.TextDocument, currentSpans.ActiveLineSpan);
				}
				// Applied directly on the current thread, not posted through
				// UpdateElementAdornments.
				var host = context.TextDocument.GetAdornmentHost();
				IEnumerable<ITextView> views = context.TextDocument.GetAllViews();
				if (host != null && views != null && views.Any())
					update?.ApplyTo(host, views, changedLineNumber != -1 ? (int?)changedLineNumber : null, options, null);
				// The engine state is reset before the timer starts.
				debugVisualizerEngine.ResetState();
				timerEnC.Start();
			} catch (Exception ex) { Log.SendException(ex); }
		}
		private void DocumentServices_TextDocumentUnregistered(object sender, TextDocumentEventArgs e) {
			try {
				UnregisterDocument(e.TextDocument);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// Passes the flags through to Deactivate and always clears shownOverlappingValues.
		/// </summary>
		private void CloseExpressionVisualizer(bool scopeChanged, bool updateVisualInfo) {
			expressionVisualizerEngine.Deactivate(scopeChanged, updateVisualInfo, true);
			shownOverlappingValues = false;
		}
		/// <summary>
		/// HashSet.Add returns false for a duplicate, which prevents a second Changed subscription.
		/// </summary>
		private void RegisterDocument(ITextDocument textDocument) {
			if (decoratedDocuments.Add(textDocument))
				textDocument.TextBuffer.Changed += TextBuffer_Changed;
		}
		private void UnregisterDocument(ITextDocument textDocument) {
			if (decoratedDocuments.Remove(textDocument))
				textDocument.TextBuffer.Changed -= TextBuffer_Changed;
		}
		/// <summary>
		/// Lays out the current statement line first, then recomputes only the line transformations
		/// for that view.
		/// </summary>
		private void PerformanceTipService_PerformanceTipChanged(object sender, PerformanceTipChangedEventArgs e) {
			try {
				IDebuggerContext context = lastProcessedContext;
				if (visualsCache == null || context == null || context.TextDocument != e.TextView.TextDocument)
					return;
				e.TextView.DoLayout(context.CurrentStatementLineSpan.Start.Line);
				VisualInfoUpdate update = InvalidateLineTransformations(context.Scope, e.TextView);
				UpdateElementAdornments(context.TextDocument, update, null, context.CurrentStatementLineSpan);
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// Repaints from the cached visuals without evaluating anything again. Nothing happens
		/// without a context, a cache or a view.
		/// </summary>
		private void InvalidateExistingAdornments() {
			IDebuggerContext context = lastProcessedContext;
			if (context == null || visualsCache == null)
				return;
			ITextView textView = context.TextDocument.GetAllViews().FirstOrDefault();
			if (textView == null)
				return;
			VisualInfoUpdate update = visualsCache.InvalidateExistingAdornments(context.Scope, textView, VisualInfoFactory, OptionsProvider, currentSpans, shownOverlappingValues);
			UpdateElementAdornments(context.TextDocument, update, null, context.CurrentStatementLineSpan);
		}

		/// <summary>
		/// Collects removal updates for every cached scope in the given document, merging them into
		/// the first non-null one. Returns null if the cache is missing or no scope produced an
		/// update.
		/// </summary>
		private VisualInfoUpdate RemoveAllDocumentAdornments(ITextDocument textDocument, LinePositionSpan exceptSpan) {
			if ((visualsCache == null) || (textDocument == null))
				return null;
			VisualInfoUpdate result = null;
			foreach (var kvp in visualsCache.Cache) {
				IDebugScope scope = kvp.Key;
				if (scope.TextDocument == textDocument) {
					VisualInfoUpdate update = RemoveAllScopeAdornments(scope, true, exceptSpan);
					if (update != null) {
						if (result == null)
							result = update;
						else
							result.Add(update);
					}
				}
			}
			return result;
		}
		VisualInfoUpdate RemoveAllScopeAdornments(IDebugScope scope, bool leavingScope) {
			return RemoveAllScopeAdornments(scope, leavingScope, default);
		}
		/// <summary>
		/// After the removal is computed, the document's buffer is unhooked once the cache holds no
		/// visuals for it.
		/// </summary>
		VisualInfoUpdate RemoveAllScopeAdornments(IDebugScope scope, bool leavingScope, LinePositionSpan exceptSpan) {
			if (visualsCache == null)
				return null;
			ITextDocument textDocument = scope?.TextDocument;
			if (textDocument == null)
				return null;
			VisualInfoUpdate result = visualsCache.CalculateAdornmentsRemoval(scope, OptionsProvider.GeneralOptions, leavingScope, exceptSpan);
			if (!visualsCache.HasVisuals(textDocument))
				UnregisterDocument(textDocument);
			return result;
		}
		/// <summary>
		/// The null-conditional call yields null while the visualizer is stopped.
		/// </summary>
		private VisualInfoUpdate CalculateVisualInfoUpdate(IDebugScope scope, ITextView view, bool showHiddenVariableAndExpressionValues, IEnumerable<ElementVisualInfo> visualInfos) {
			return visualsCache?.CalculateAdornmentsUpdate(scope, view, OptionsProvider.GeneralOptions, currentSpans, showHiddenVariableAndExpressionValues, visualInfos);
		}
		VisualInfoUpdate InvalidateLineTransformations(IDebugScope scope, ITextView view) {
			return visualsCache?.InvalidateLineTransformations(scope, view, OptionsProvider.GeneralOptions);
		}
		/// <summary>
		/// Posts the work to the dispatcher, so it returns before anything is applied. A null
		/// update, host or view list does nothing. With canUseLineAnimations false the options stay
		/// None; otherwise ApplyImmediately is used, plus UseAnimation when that option is on.
		/// </summary>
		void UpdateElementAdornments(ITextDocument document, VisualInfoUpdate visualInfoUpdate, IAnimationAware expandedOrCollapsedNode, LinePositionSpan statementLineSpan,
			bool canUseLineAnimations = true) {
			Action action = () => {
				try {
					if (visualInfoUpdate == null)
						return;
					IDocumentAdornmentHost host = document?.GetAdornmentHost();
					if (host == null)
						return;
					IEnumerable<ITextView> views = document.GetAllViews();
					if (views == null || !views.Any())
						return;
					// Writes the file path, statement span and shown and hidden counts to the
					// output before applying.
					Output.WriteVisualInfoUpdate(document.FilePath, statementLineSpan, visualInfoUpdate.ShownVisualInfoCount, visualInfoUpdate.HiddenVisualInfoCount);
					LineTransformOptions transformOptions = LineTransformOptions.None;
					if (canUseLineAnimations) {
						transformOptions = LineTransformOptions.ApplyImmediately;
						if (OptionsProvider.GeneralOptions.AnimateLineTransformations)
							transformOptions |= LineTransformOptions.UseAnimation;
					}
					lastAnimation = visualInfoUpdate.ApplyTo(host, views, statementLineSpan.Start.Line, transformOptions, expandedOrCollapsedNode);
				} catch (Exception ex) { Log.SendException(ex); }
			};
			System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
		}
		/// <summary>
		/// Acts only when the active document is the last context's document. Returns true only
		/// when an update was computed and posted, and callers use that result to decide whether to
		/// change their flags.
		/// </summary>
		bool UpdateCurrentElementAdornments(bool showHiddenValueAdornments, IEnumerable<ElementVisualInfo> visualInfo = null) {
			IDebuggerContext context = lastProcessedContext;
			if (context == null)
				return false;
			ITextDocument textDocument = documentServices.ActiveTextDocument;
			if (textDocument == null || textDocument != context.TextDocument)
				return false;
			IEnumerable<ITextView> views = textDocument.GetAllViews();
			if (views == null || !views.Any())
				return false;
			VisualInfoUpdate update = CalculateVisualInfoUpdate(context.Scope, views.First(), showHiddenValueAdornments, visualInfo);
			if (update == null)
				return false;
			UpdateElementAdornments(textDocument, update, null, context.CurrentStatementLineSpan);
			return true;
		}
		/// <summary>
		/// Stops only a pending animation; finishExpectedResult is passed through.
		/// </summary>
		void StopAnimation(bool finishExpectedResult) {
			if (lastAnimation == null || !lastAnimation.IsPending)
				return;
			lastAnimation.Stop(finishExpectedResult);
		}
		/// <summary>
		/// Each start gets a fresh cache. The AdornmentsChanged subscription is paired with its
		/// removal in Stop, and StartAsync is not awaited.
		/// </summary>
		public void Start(bool debuggerStarted) {
			if (debugVisualizerEngine.IsRunning)
				return;
			lastProcessedContext = null;
			visualsCache = new VisualInfoCache(adornmentServices, lineTransformationServices, textClassificationService);
			expressionVisualizerEngine.AdornmentsChanged += ExpressionVisualizerEngine_AdornmentsChanged;
			debugVisualizerEngine.StartAsync(debuggerStarted);
		}
		/// <summary>
		/// The expression visualizer is closed and the engine, animation and timer are stopped
		/// before the state is cleared. Views are laid out again only when the debugger itself did
		/// not stop, since they remain on screen.
		/// </summary>
		public void Stop(bool debuggerStopped) {
			if (!debugVisualizerEngine.IsRunning)
				return;
			Output.WriteLine($"Stopping debug visualizer, debuggerStopped = {debuggerStopped}");
			CloseExpressionVisualizer(true, false);
			expressionVisualizerEngine.AdornmentsChanged -= ExpressionVisualizerEngine_AdornmentsChanged;
			debugVisualizerEngine.Stop(debuggerStopped);
			StopAnimation(false);
			timerEnC.Stop();

			visualsCache = null;
			lastProcessedContext = null;
			foreach (ITextDocument document in decoratedDocuments) {
				document.TextBuffer.Changed -= TextBuffer_Changed;
				foreach (ITextView view in document.GetAllViews()) {
					view.ClearLineTransformations(DebugVisualizerPlugIn.Tag);
					lineTransformationServices.ClearLineTransformationAnimation(view, DebugVisualizerPlugIn.Tag);
					if (!debuggerStopped)
						view.DoLayout(default(int?));
				}
			}
			decoratedDocuments.Clear();
			adornmentServices.RemoveDocumentAdornments("Debug Visualizer");
			textClassificationService.Clear("CR Debug Visualizer - Dead Code");
			textClassificationService.Clear("CR Debug Visualizer - Expression");
			currentSpans.Clear();
		}
		/// <summary>
		/// With the expression visualizer active, it uses the focused expression's adornment
		/// location. Otherwise it uses the leaf node under the caret in the expression tree that
		/// contains it. The mouse is moved to that screen point before the tip is shown there.
		/// </summary>
		public async Task ShowDataTipAsync() {
			try {
				ITextView textView = documentServices.ActiveTextDocument?.GetAllViews().FirstOrDefault(v => v.IsFocused);
				if (textView == null)
					return;
				if (expressionVisualizerEngine.IsActive) {
					Point p = expressionVisualizerEngine.FocusedExpression.VisualInfo.ValueAdornment.GetLocation(textView);
					Point screenPoint = textView.ToScreenPoint(p);
					WPFHelper.SetMousePosition(screenPoint);
					debugVisualizerEngine.ShowDataTip(expressionVisualizerEngine.FocusedExpression.SourceCode, screenPoint);
				} else {
					IDebuggerContext context = lastProcessedContext;
					int caretPosition = textView.Caret.CaretPosition;
					ExpressionTree tree = null;
					if (context != null) {
						// Without a context the tree stays null and the method returns.
						var trees = await context.GetActiveExpressionTreesAsync();
						tree = trees.FirstOrDefault(t => t.Span.Contains(caretPosition));
					}
					ExpressionTreeNode root = tree?.GetLeafNode(caretPosition);
					if (root == null)
						return;
					Rect? charRect = textView.GetCharacterBounds(caretPosition);
					if (charRect != null) {
						Point pos = charRect.Value.TopLeft;
						Point screenPosition = textView.ToScreenPoint(pos);
						WPFHelper.SetMousePosition(screenPosition);
						debugVisualizerEngine.ShowDataTip(root.SourceCode, screenPosition);
					}
				}
			} catch (Exception ex) { Log.SendException(ex); }
		}
		/// <summary>
		/// Recomputes the current adornments with hidden values not forced visible.
		/// </summary>
		public void ToggleExpressionValues() {
			UpdateCurrentElementAdornments(false);
		}
		/// <summary>
		/// While the expression visualizer is active, this closes it. Otherwise it toggles forced
		/// visibility, changing the flag only if the update was actually posted.
		/// </summary>
		public void ShowOverlappingValues() {
			if (expressionVisualizerEngine.IsActive) {
				expressionVisualizerEngine.Deactivate(false, true, true);
				shownOverlappingValues = false;
			} else {
				if (shownOverlappingValues) {
					if (UpdateCurrentElementAdornments(false))
						shownOverlappingValues = false;
				} else {
					if (UpdateCurrentElementAdornments(true))
						shownOverlappingValues = true;
				}
			}
		}
		public void HideOverlappingValues() {
			shownOverlappingValues = false;
		}
		/// <summary>
		/// Without the expression visualizer, it climbs from the leaf under the caret to the first
		/// node that is not evaluated. For example, an evaluated leaf with an unevaluated parent
		/// picks the parent. If every node is evaluated, root ends null and nothing is evaluated.
		/// </summary>
		public async Task EvaluateActiveExpressionAsync() {
			ExpressionTreeNode root = null;
			IDebuggerContext context = lastProcessedContext;
			if (context == null)
				return;
			ExpressionTree tree;
			if (!expressionVisualizerEngine.IsActive) {
				ITextView textView = documentServices.ActiveTextDocument?.GetAllViews().FirstOrDefault(v => v.IsFocused);
				if (textView == null)
					return;
				int caretPosition = textView.Caret.CaretPosition;
				// ConfigureAwait(true) resumes on the captured context, so the caret and views are
				// read back on the calling thread.
				IEnumerable<ExpressionTree> trees = await context.GetActiveExpressionTreesAsync().ConfigureAwait(true);
				tree = trees.FirstOrDefault(t => t.Span.Contains(caretPosition));
				root = tree?.GetLeafNode(caretPosition);
				while (root != null) {
					if (!root.IsEvaluated)
						break;
					root = root.Parent; // upper nodes might have failed so try to reevaluate them
				}
			} else {
				tree = expressionVisualizerEngine.ExpressionTree;
				root = expressionVisualizerEngine.FocusedExpression;
			}
			if (tree == null || root == null)
				return; // something nasty happened since the menu opened
			await tree.EvaluateAsync(VisualInfoFactory, OptionsProvider, context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.ManualRefresh, Output, root).ConfigureAwait(true);
			UpdateCurrentElementAdornments(false, tree.ExpressionVisuals);
		}
		/// <summary>
		/// Finds the tree whose span contains the location's span and the node GetNodeFor returns,
		/// then evaluates from that node with the given reason.
		/// </summary>
		public async Task EvaluateExpressionAsync(IElementLocation location, EvaluateExpressionReason reason) {
			IDebuggerContext context = lastProcessedContext;
			if ((location == null) || (context == null))
				return;
			IEnumerable<ExpressionTree> trees = await context.GetActiveExpressionTreesAsync().ConfigureAwait(true);
			ExpressionTreeNode root = null;
			ExpressionTree tree = trees.FirstOrDefault(t => t.Span.Contains(location.Span));
			root = tree?.GetNodeFor(location);
			if (tree == null || root == null)
				return; // something nasty happened since the menu opened
			await tree.EvaluateAsync(VisualInfoFactory, OptionsProvider, context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), reason, Output, root).ConfigureAwait(true);
			UpdateCurrentElementAdornments(false, tree.ExpressionVisuals);
		}

		public bool IsUpdatingValues { get { return lastAnimation != null && lastAnimation.IsPending; } }
		/// <summary>
		/// Returns raw memory bytes only when the runtime or declared type name is one of the two
		/// image types; otherwise returns null.
		/// </summary>
		public byte[] GetImageData(IRuntimeValue runtimeValue) {
			if (runtimeValue == null)
				return null;
			if (IsImageType(runtimeValue.ClrType) || IsImageType(runtimeValue.DeclaredClrType))
				return runtimeValue.GetMemoryBytes();
			return null;
		}
		public Task<FormattableString> GetFormattedValue(IExpressionEvaluator evaluator, object info, IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool evaluationHasSideEffects, bool evaluationThrewException,
			bool evaluationIsEngineError, bool isLeftSideOfAssignment) {
			return GetFormattedValue(evaluator, info, runtimeValue, isModified, isConclusiveBoolean, evaluationHasSideEffects, evaluationThrewException, evaluationIsEngineError, isLeftSideOfAssignment, null);
		}
		/// <summary>
		/// Builds a RuntimeContext, gets display text through the providers, and formats it through
		/// the formatters. A null runtime value or empty display text returns fallbackValue. The
		/// Error and Mutative icon flags can be combined.
		/// </summary>
		public async Task<FormattableString> GetFormattedValue(IExpressionEvaluator evaluator, object info, IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool evaluationHasSideEffects, bool evaluationThrewException,
			bool evaluationIsEngineError, bool isLeftSideOfAssignment, FormattableString fallbackValue) {
			if (runtimeValue != null) {
				RuntimeContext context = GetContext(evaluator, info, runtimeValue, isModified, isConclusiveBoolean, evaluationHasSideEffects, evaluationThrewException, evaluationIsEngineError, isLeftSideOfAssignment);
				// ConfigureAwait(false) lets the continuations run off the calling thread.
				var displayText = GetDisplayValue(context).ConfigureAwait(false);
				DisplayText concreteValue = await displayText;
				if (!string.IsNullOrEmpty(concreteValue?.Value)) {
					EvaluationIcon icon = EvaluationIcon.None;
					if (runtimeValue.IsError)
						icon |= EvaluationIcon.Error;
					if (evaluationHasSideEffects)
						icon |= EvaluationIcon.Mutative;
					return await Format(context, concreteValue, icon).ConfigureAwait(false);
				}
			}
			return fallbackValue;
		}
		/// <summary>
		/// Ignores the width limits and adds 3 to the text width. For example, 100×16 becomes
		/// 103×16.
		/// </summary>
		public Size CalculateSize(double minWidth, double codeWidth, double maxWidth, Size textSize) {
			return new Size(textSize.Width + 3, textSize.Height);
		}
		/// <summary>
		/// Starts with the whole value as one format part. For example, "42" gives part (0, 2).
		/// Providers run in ascending Order, only those that report IsAvailable, and each receives
		/// the previous result.
		/// </summary>
		private async Task<DisplayText> GetDisplayValue(RuntimeContext context) {
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			if (context.RuntimeValue?.Value == null)
				return null;
			DisplayText result = new DisplayText(context.RuntimeValue.Value, new[] { Tuple.Create(0, context.RuntimeValue.Value.Length) });
			List<IRuntimeValueDisplayTextProvider> providers = RuntimeValueDisplayTextProviders;
			if (providers == null || providers.Count == 0)
				return result;
			foreach (IRuntimeValueDisplayTextProvider provider in providers.OrderBy(f => f.Order)) {
				if (provider.IsAvailable(context))
					result = await provider.GetDisplayText(context, result).ConfigureAwait(false);
			}
			return result;
		}
		/// <summary>
		/// Builds the base string in the default font and color with the icon attached. Formatters
		/// then modify it in place, in ascending Order.
		/// </summary>
		private async Task<FormattableString> Format(RuntimeContext context, DisplayText displayText, EvaluationIcon icon) {
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			if (displayText == null)
				throw new ArgumentNullException(nameof(displayText));
			if (string.IsNullOrEmpty(displayText.Value))
				throw new ArgumentException(nameof(displayText));

			FormattedStringFont defaultFont = GetDefaultFont();
			System.Windows.Media.Color defaultFontColor = GetDefaultFontColor();
			FormattableString formattableText = new FormattableString(displayText.Value, defaultFont, defaultFontColor);
			formattableText.AddIcon(icon);

			List<IRuntimeValueDisplayTextFormatter> formatters = RuntimeValueDisplayTextFormatters;
			if (formatters == null || formatters.Count == 0)
				return formattableText;

			foreach (IRuntimeValueDisplayTextFormatter formatter in formatters.OrderBy(f => f.Order)) {
				if (formatter.IsAvailable(context, displayText))
					await formatter.FormatDisplayValue(context, formattableText, displayText.FormatParts).ConfigureAwait(false);
			}
			return formattableText;
		}
		private System.Windows.Media.Color GetDefaultFontColor() {
			return OptionsProvider.ColorOptions.ExpressionValueValueTextColor;
		}
		private FormattedStringFont GetDefaultFont() {
			IFontAndColorServices hostOptions = OptionsProvider.HostOptions;
			// Uses 0.8 of the editor font size. For example, 10 becomes 8.
			double fontSize = hostOptions.EditorFontSize * 0.8;
			return new FormattedStringFont(hostOptions.EditorFont, fontSize);
		}
		private RuntimeContext GetContext(IExpressionEvaluator evaluator, object info, IRuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean,
			bool evaluationHasSideEffects, bool evaluationThrewException, bool evaluationIsEngineError, bool isLeftSideOfAssignment) {
			return RuntimeContext.Create(evaluator, info, runtimeValue, isModified, isConclusiveBoolean, evaluationHasSideEffects, evaluationThrewException, evaluationIsEngineError, isLeftSideOfAssignment);
		}
		/// <summary>
		/// Exact full-name string match, so other type names, derived types included, do not count.
		/// </summary>
		private bool IsImageType(string type) {
			return type == "System.Windows.Media.ImageSource" || type == "System.Windows.Media.Imaging.BitmapImage";
		}
	}
}
