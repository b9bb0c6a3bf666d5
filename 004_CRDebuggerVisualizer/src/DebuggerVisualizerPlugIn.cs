/*
 * Shows runtime values of variables and expressions as editor adornments while the debugger runs
 * and the feature is enabled, and adds an interactive expression visualizer, a shortcuts hint,
 * temporary breakpoints, break-on-exception toggling and stepping commands that ignore
 * breakpoints. Debugger mode events call StartEngine, which subscribes the engine and editor
 * handlers. Engine events such as a breakpoint hit, a completed step or a changed statement go
 * through ProcessContext. The engine answers with ContextProcessed, and the visuals cache turns
 * that into adornment updates applied to the document's adornment host. StopEngine undoes every
 * subscription and clears adornments, cache, animation and the recorded context. Text edits remove
 * stale adornments and arm a timer whose tick applies code changes or reprocesses the last
 * context.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Parser;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CR_DebuggerVisualizer.Options;
using CR_DebuggerVisualizer.ExpressionProcessors;

namespace CR_DebuggerVisualizer {
	/// <summary>
	/// Static fields (engines, resolver, message log options, hint, exception call stack) are
	/// shared by every instance. Instance fields hold the rendering state of the current debug
	/// session, and StopEngine resets most of them.
	/// </summary>
	public class DebuggerVisualizerPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
		public DebuggerVisualizerPlugIn() {
			// This call is required by the Component Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set to false by AfterActionExecute for certain visualizer actions, so the next
		/// KeyPressed leaves a running vertical animation alone. KeyPressed sets it back to true
		/// after every key, so only one key press is skipped.
		/// </summary>
		bool _ShouldStopAnimation = true;
		/// <summary>
		/// Statement and argument ranges of the contexts processed in the current scope. Its
		/// ActiveRange decides in TextChanged whether an edit touches the current scope. It is
		/// cleared on a scope change and when the engine stops.
		/// </summary>
		CurrentRanges _CurrentRanges = new CurrentRanges();
		/// <summary>
		/// A single resolver for all instances, configured to search referenced assemblies and
		/// cache elements found there, and exposed through Resolver.
		/// </summary>
		static DevExpress.CodeRush.StructuralParser.ISourceTreeResolver _Resolver = new DevExpress.CodeRush.StructuralParser.SourceTreeResolver(new DevExpress.CodeRush.StructuralParser.SourceTreeResolverOptions { CacheElementsFromAssemblies = true, SearchInAssemblies = true });
		/// <summary>
		/// The three engines are created on first read through the properties of the same names.
		/// Only the context provider and GetActiveTypeName read _ExpressionVisualizerEngine
		/// directly, so that checking its state does not create it.
		/// </summary>
		static DebuggerVisualizerEngine _Engine;
		static ExpressionVisualizerEngine _ExpressionVisualizerEngine;
		static BreakOnExceptionEngine _BreakOnExceptionEngine;
		/// <summary>
		/// Replaced from the call stack each time the engine reports an exception, and set back to
		/// null by StopEngine.
		/// </summary>
		static ExceptionInfo _CurrentExceptionCallStack;
		/// <summary>
		/// Loaded lazily by LogDebuggerInfo. OptionsChanged sets it to null when the message log
		/// page changes, so the next read loads it again.
		/// </summary>
		static MessageLogOptions _MessageLogOptions;
		/// <summary>
		/// Cached options. Setting this field to null makes the next read of Options load them from
		/// storage again.
		/// </summary>
		CR_DebuggerVisualizer.Options.DebuggerVisualizerOptions _Options;
		/// <summary>
		/// Static because the static HideShortcutsHint and FocusInExpressionVisualizer use it. It
		/// is created in InitializePlugIn, so those methods need that call to have run first.
		/// </summary>
		static ShortcutsHint _ShortcutsHint;
		/// <summary>
		/// True while values that need line transformation are shown. It is cleared whenever the
		/// expression visualizer closes, and by ContextProcessed for any reason other than
		/// ReprocessContext.
		/// </summary>
		bool _ShownHiddenValues = false;
		/// <summary>
		/// Exists only between StartEngine and StopEngine. The removal helpers check it for null,
		/// while CalculateVisualInfoUpdate and UpdateExpressionVisualizerVisuals expect it to be
		/// set.
		/// </summary>
		ElementVisualsCache _VisualsCache;
		/// <summary>
		/// Created by StartEngine and disposed by StopEngine. It is passed to every adornment
		/// apply, so line transformations can animate.
		/// </summary>
		VerticalAnimation _VerticalAnimation;
		/// <summary>
		/// The context most recently sent to the engine. It is redrawn on option toggles,
		/// reprocessed after edits and after custom-expression changes, and compared in TextChanged
		/// so that only edits in its document are handled.
		/// </summary>
		IDebuggerContext _LastProcessedContext;
		/// <summary>
		/// These wrappers are built in InitializePlugIn around the provider components that
		/// InitializeComponent creates. _CustomExpression also receives the expression list loaded
		/// from storage.
		/// </summary>
		SemiTransparentEnclosingChars _SemiTransparentEnclosingCharsProvider;
		ConclusiveBooleanValue _ConclusiveBooleanValue;
		ModifiedValue _ModifiedValue;
		StripNamespace _StripNamespace;
		CustomExpression _CustomExpression;
		/// <summary>
		/// Latches true once the user has hidden the hint, and only StartEngine clears it again.
		/// </summary>
		bool _SuppressShortcutsHint;
		/// <summary>
		/// Blocks reentry into CaretMoved, because that handler itself moves the caret.
		/// </summary>
		bool _CaretMovedGuard;

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// Deletes the commands listed in RemoveOldCommands before the actions below receive
			// their names.
			RemoveOldCommands();
			SharedImages.Initialize();

			// Action names are assigned again here, after InitializeComponent. AfterActionExecute
			// and SetupShortcutsHint match actions by these strings, so changing a name means
			// changing those comparisons too.
			actEvaluateExpressionValue.ActionName = "ExpressionVisualizerEvaluateCurrentValue";
			actToggleExpressionValue.ActionName = "ExpressionVisualizerToggleCurrentValue";
			actEnterExpressionVisualizer.ActionName = "ExpressionVisualizerOpen";
			actCloseExpressionVisualizer.ActionName = "ExpressionVisualizerClose";
			actSelectedValueMoveDown.ActionName = "ExpressionVisualizerMoveDown";
			actSelectedValueMoveLeft.ActionName = "ExpressionVisualizerMoveLeft";
			actSelectedValueMoveRight.ActionName = "ExpressionVisualizerMoveRight";
			actSelectedValueMoveTop.ActionName = "ExpressionVisualizerMoveTop";
			actSelectedValueMoveUp.ActionName = "ExpressionVisualizerMoveUp";
			actFocusNextExpression.ActionName = "ExpressionVisualizerFocusNextExpresion";
			actFocusPreviousExpression.ActionName = "ExpressionVisualizerFocusPreviousExpresion";
			actToggleHiddenExpressionValues.ActionName = "ToggleHiddenExpressionValues";
			actToggleExpressionValuesVisibility.ActionName = "ToggleExpressionValuesVisibility";
			actToggleDebugVisualizer.ActionName = "ToggleDebugVisualizer";
			actToggleBreakOnException.ActionName = "ToggleBreakOnExceptions";
			actToggleTempBreakpoint.ActionName = "ToggleTempBreakpoint";
			actStepOverNoBreakpoints.ActionName = "StepOverNoBreakpoints";
			actStepOutNoBreakpoints.ActionName = "StepOutNoBreakpoints";
			actRunToCursorNoBreakpoints.ActionName = "RunToCursorNoBreakpoints";
			actUseCustomExpression.ActionName = "UseCustomExpression";

			// These assignments override the toolbar name that InitializeComponent gave these
			// actions.
			actToggleDebugVisualizer.ToolbarItem.ToolbarName = "CodeRush Debug";

			actStepOverNoBreakpoints.ToolbarItem.ToolbarName = "CodeRush Debug";
			actStepOutNoBreakpoints.ToolbarItem.ToolbarName = "CodeRush Debug";
			actRunToCursorNoBreakpoints.ToolbarItem.ToolbarName = "CodeRush Debug";

			actToggleBreakOnException.ToolbarItem.ToolbarName = "CodeRush Debug";
			actToggleTempBreakpoint.ToolbarItem.ToolbarName = "CodeRush Debug";

			// Reading Options here forces its lazy load from storage during initialization.
			var options = Options;
			
			// The hint is created only here. SetupShortcutsHint rebuilds its rows each time the
			// hint may be shown.
			_ShortcutsHint = new ShortcutsHint() {
					AnimationSpeed = AnimationSpeed.Normal,
					Behavior = "Behavior",
					FeatureDetail = null,
					Key = "Key",
					Title = "Debug Visualizer",
					UserGuidePage = null,
			};
			_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerOpen");

			// Reading Engine creates the shared engine, which is registered here and unregistered
			// in FinalizePlugIn.
			CodeRush.Interfaces.RegisterDebugVisualizerEngine(Engine);
			ColorOptions.Current.Colors.RegisterExtension();

			// Break-on-exception handling starts only once this event fires. The handler
			// unsubscribes itself, so it runs a single time.
			EventNexus.ZenmeRixLoaded += EventNexus_ZenmeRixLoaded;

			_SemiTransparentEnclosingCharsProvider = new SemiTransparentEnclosingChars(semiTransparentEnclosingCharacters);
			_ConclusiveBooleanValue = new ConclusiveBooleanValue(conclusiveBooleanValues);
			_ModifiedValue = new ModifiedValue(modifiedValues);
			_StripNamespace = new StripNamespace(stripNamespace);
			_CustomExpression = new CustomExpression(customExpression);
			// Needs _CustomExpression, so it must stay after the provider wrappers are
			// constructed.
			ReloadCustomExpressions();
		}
		/// <summary>
		/// Reverses InitializePlugIn. It unsubscribes the load event in case it never fired, stops
		/// break-on-exception handling and unregisters the engine, then calls base finalization.
		/// </summary>
		public override void FinalizePlugIn() {
			EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
			
			BreakOnExceptionEngine.Stop();
			CodeRush.Interfaces.UnregisterDebugVisualizerEngine();
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Creates the engine on first read and keeps it in a static field for the lifetime of the
		/// type. ExpressionVisualizerEngine and Engine below follow the same pattern.
		/// </summary>
		internal static BreakOnExceptionEngine BreakOnExceptionEngine {
			get {
				if (_BreakOnExceptionEngine == null)
					_BreakOnExceptionEngine = new BreakOnExceptionEngine();
				return _BreakOnExceptionEngine;
			}
		}
		internal static ExpressionVisualizerEngine ExpressionVisualizerEngine {
			get {
				if (_ExpressionVisualizerEngine == null)
					_ExpressionVisualizerEngine = new ExpressionVisualizerEngine();
				return _ExpressionVisualizerEngine;
			}
		}
		internal static DebuggerVisualizerEngine Engine {
			get {
				if (_Engine == null)
					_Engine = new DebuggerVisualizerEngine();
				return _Engine;
			}
		}
		internal static ISourceTreeResolver Resolver { get { return _Resolver; } }

		internal static ExceptionInfo CurrentExceptionCallStack {
			get { return _CurrentExceptionCallStack; }
		}

		/// <summary>
		/// Loads the message log options on first read, and again after OptionsChanged has cleared
		/// them.
		/// </summary>
		internal static bool LogDebuggerInfo {
			get {
				if (_MessageLogOptions == null)
					_MessageLogOptions = MessageLogOptions.Load();
				return _MessageLogOptions.LogDebuggerInfo;
			}
		}

		/// <summary>
		/// Loads the options from the options page storage on first read. OptionsChanged sets
		/// _Options to null so that the next read reloads them.
		/// </summary>
		CR_DebuggerVisualizer.Options.DebuggerVisualizerOptions Options {
			get {
				if (_Options == null)
					_Options = CR_DebuggerVisualizer.Options.DebuggerVisualizerOptions.LoadOptions(OptDebuggerVisualizer.Storage);
				return _Options;
			}
		}

		/// <summary>
		/// Hides the hint before focusing, because TryShowShortcutsHint hides it whenever the
		/// visualizer is active in the current view.
		/// </summary>
		internal static void FocusInExpressionVisualizer(IElementLocation location) {
			HideShortcutsHint();
			ExpressionVisualizerEngine.Focus(location);
		}
		/// <summary>
		/// Does nothing when no animation exists or none is running. KeyPressed passes true for
		/// finishExpectedResult, and StopEngine passes false.
		/// </summary>
		void StopAnimation(bool finishExpectedResult) {
			if (_VerticalAnimation == null || !_VerticalAnimation.IsActive)
				return;
			_VerticalAnimation.Stop(finishExpectedResult);
		}
		/// <summary>
		/// Builds a fresh list from the custom-expressions storage each time and hands it to the
		/// provider, replacing the list it held.
		/// </summary>
		void ReloadCustomExpressions() {
			DynamicExpressionList expressions = new DynamicExpressionList();
			using (DecoupledStorage storage = OptCustomExpressions.Storage) {
				expressions.LoadFromStorage(storage);
			}
			_CustomExpression.SetExpressions(expressions);
		}
		/// <summary>
		/// Rebuilds the hint rows for the current state and returns whether the set of action names
		/// changed. Example: old rows Open and ToggleVisibility, new rows ToggleVisibility and
		/// Open. The counts match and every new name is found, so it returns false and a visible
		/// hint is not shown again.
		/// </summary>
		bool SetupShortcutsHint() {
			List<string> oldActionNames = new List<string>(_ShortcutsHint.Shortcuts.Count);
			foreach (ShortcutsHintRow shortcut in _ShortcutsHint.Shortcuts) {
				oldActionNames.Add(shortcut.ActionName);
			}
			_ShortcutsHint.Shortcuts.Clear();

			// The Open row appears only when the visualizer is inactive, values are shown and the
			// visualizer reports it can activate.
			if (!ExpressionVisualizerEngine.IsActive && this.Options.ShowVariableAndExpressionValues && ExpressionVisualizerEngine.CanActivate())
				_ShortcutsHint.Shortcuts.Add("ExpressionVisualizerOpen");

			// The visibility toggle row is offered in every display mode except InPlace.
			if (this.Options.ShowVariableAndExpressionValuesMode != ShowExpressionValues.InPlace)
				_ShortcutsHint.Shortcuts.Add("ToggleExpressionValuesVisibility");

			// The hidden-values row follows the same rule as
			// actToggleHiddenExpressionValues_CheckAvailability, except that it also requires the
			// visualizer to be inactive.
			if (!ExpressionVisualizerEngine.IsActive && this.Options.ShowVariableAndExpressionValues && this.Options.ShowVariableAndExpressionValuesMode != ShowExpressionValues.UseLineTransformation)
				_ShortcutsHint.Shortcuts.Add("ToggleHiddenExpressionValues");

			// This action is looked up by name. Its row is added only when the action is
			// registered and reports itself available.
			DevExpress.CodeRush.Core.Action generateTestFromRuntime = CodeRush.Actions.Get("GenerateTestFromRuntime");
			if (generateTestFromRuntime != null && generateTestFromRuntime.GetAvailability(string.Empty))
				_ShortcutsHint.Shortcuts.Add("GenerateTestFromRuntime");

			// Each row is added at most once, so when the counts are equal, any difference in the
			// set leaves some new name missing from the old list.
			if (oldActionNames.Count != _ShortcutsHint.Shortcuts.Count)
				return true;
			foreach (ShortcutsHintRow shortcut in _ShortcutsHint.Shortcuts) {
				if (!oldActionNames.Contains(shortcut.ActionName))
					return true;
			}
			return false;
		}
		static void HideShortcutsHint() {
			_ShortcutsHint.Hide();
		}
		/// <summary>
		/// The hint is hidden unless debug mode holds, the debugger visualizer is active in the
		/// current view, the expression visualizer is not, and the IDE is active and not modal.
		/// </summary>
		void TryShowShortcutsHint() {
			if (!CodeRush.Context.Satisfied("System\\Debug Mode", false) || ExpressionVisualizerEngine.IsActiveInCurrentView || !Engine.IsActiveInCurrentView 
				|| CodeRush.IDE.IsModal || !CodeRush.IDE.IsActive) {
				HideShortcutsHint();
				return;
			}
			// Once the hint is reported hidden, suppression stays latched until StartEngine clears
			// it.
			_SuppressShortcutsHint = _SuppressShortcutsHint || CodeRush.Hints.IsHintHidden(_ShortcutsHint);
			if (_SuppressShortcutsHint)
				return;
			bool changed = SetupShortcutsHint();
			// With no applicable rows there is nothing to show, so an open hint is hidden.
			if (_ShortcutsHint.Shortcuts.Count == 0) {
				HideShortcutsHint();
				return;
			}
			// A visible hint is shown again only when its rows changed.
			if (_ShortcutsHint.Visible && !changed)
				return;
			_ShortcutsHint.Show();
		}
		/// <summary>
		/// Acts only when the engine is started; debuggerStopped is true only from the design-mode
		/// handler. The visualizer is closed while AdornmentsChanged is still subscribed, and only
		/// then are the engine and editor handlers removed.
		/// </summary>
		void StopEngine(bool debuggerStopped) {
			if (Engine.State == EngineState.Started) {
				HideShortcutsHint();
				CloseExpressionVisualizer(true, false);
				ExpressionVisualizerEngine.AdornmentsChanged -= ExpressionVisualizerEngine_AdornmentsChanged;
				Engine.BreakpointHit -= Engine_BreakpointHit;
				Engine.DebugStepCompleted -= Engine_DebugStepCompleted;
				Engine.ContextProcessed -= Engine_ContextProcessed;
				Engine.ActiveScopeChanged -= Engine_ActiveScopeChanged;
				Engine.SetNextStatementExecuted -= Engine_SetNextStatementExecuted;
				Engine.CurrentStatementChanged -= Engine_CurrentStatementChanged;
				Engine.ExceptionOccured -= Engine_ExceptionOccured;
				Engine.Stop(debuggerStopped);

				EventNexus.KeyPressed -= EventNexus_KeyPressed;
				EventNexus.AfterActionExecute -= EventNexus_AfterActionExecute;
				EventNexus.OptionsActivated -= EventNexus_OptionsActivated;
				EventNexus.OptionsDeactivated -= EventNexus_OptionsDeactivated;
				EventNexus.TextViewDeactivated -= EventNexus_TextViewDeactivated;
				EventNexus.TextViewActivated -= EventNexus_TextViewActivated;
				if (CodeRush.VSSettings != null)
					CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;
				// Adornments are removed while the cache still exists, because RemoveAllAdornments
				// walks it. The cache is dropped only afterwards.
				StopAnimation(false);
				RemoveAllAdornments(LineTransformOptions.None);
				_VisualsCache = null;
				if (_VerticalAnimation != null) {
					_VerticalAnimation.Dispose();
					_VerticalAnimation = null;
				}
				// Clears the session state so the next StartEngine begins with no context, ranges
				// or exception call stack.
				_CurrentExceptionCallStack = null;
				_LastProcessedContext = null;
				_CurrentRanges.Clear();
			}
		}

		/// <summary>
		/// Acts only when the engine is stopped, so handlers are never attached twice. It
		/// subscribes exactly the handlers StopEngine removes, and Engine.Start runs last, after
		/// every handler is attached.
		/// </summary>
		void StartEngine() {
			if (Engine.State == EngineState.Stopped) {
				_VisualsCache = new ElementVisualsCache();
				_SuppressShortcutsHint = false;
				CodeRush.Hints.ResetHiddenShortcutsHint(_ShortcutsHint);
				// The expression processors provider is set through ExpressionUtils before the
				// engine receives its context processors provider.
				ExpressionUtils.SetExpressionProcessorsProvider(new PreRoslynExpressionProcessorsProvider());
				DefaultDebuggerContextProcessorsProvider provider = new DefaultDebuggerContextProcessorsProvider();
				Engine.SetDebuggerContextProcessorsProvider(provider);
				Engine.BreakpointHit += Engine_BreakpointHit;
				Engine.DebugStepCompleted += Engine_DebugStepCompleted;
				Engine.ContextProcessed += Engine_ContextProcessed;
				Engine.ActiveScopeChanged += Engine_ActiveScopeChanged;
				Engine.SetNextStatementExecuted += Engine_SetNextStatementExecuted;
				Engine.CurrentStatementChanged += Engine_CurrentStatementChanged;
				Engine.ExceptionOccured += Engine_ExceptionOccured;
				ExpressionVisualizerEngine.AdornmentsChanged += ExpressionVisualizerEngine_AdornmentsChanged;
				_VerticalAnimation = new VerticalAnimation();
				EventNexus.AfterActionExecute += EventNexus_AfterActionExecute;
				EventNexus.KeyPressed += EventNexus_KeyPressed;
				EventNexus.OptionsActivated += EventNexus_OptionsActivated;
				EventNexus.OptionsDeactivated += EventNexus_OptionsDeactivated;
				EventNexus.TextViewDeactivated += EventNexus_TextViewDeactivated;
				EventNexus.TextViewActivated += EventNexus_TextViewActivated;
				if (CodeRush.VSSettings != null)
					CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
				Engine.Start();
			}
		}

		/// <summary>
		/// A null context is ignored. The edit timer is stopped, so no pending tick reprocesses an
		/// earlier context after this one replaces it. The engine's results come back through
		/// ContextProcessed.
		/// </summary>
		void ProcessContext(IDebuggerContext context, bool scopeChanged, ContextProcessingReason reason) {
			if (context == null)
				return;
			timerEditAndContinue.Stop();
			// Statement ranges accumulate until a scope change clears them, while the arguments
			// range is replaced each time.
			_CurrentRanges.AddStatementRange(context.StatementRange);
			_CurrentRanges.ArgumentsRange = context.ArgumentsRange;
			_LastProcessedContext = context;
			Engine.ProcessContext(context, scopeChanged, reason);
		}

		/// <summary>
		/// Only records the call stack of the exception, which CurrentExceptionCallStack then
		/// exposes.
		/// </summary>
		private void Engine_ExceptionOccured(object sender, DebuggerEventArgs e) {
			_CurrentExceptionCallStack = ExceptionInfo.FromCallStack(e.Context.CallStack);
		}

		/// <summary>
		/// Ignored when there is no stack frame or document. Step completion and breakpoint hits
		/// run the same sequence: hide the hint, close the visualizer as a scope change that
		/// updates visual info, then process the context as EnterContext.
		/// </summary>
		private void Engine_CurrentStatementChanged(object sender, DebuggerEventArgs e) {
			if (e.Context.StackFrame == null || e.Context.TextDocument == null)
				return;
			HideShortcutsHint();
			CloseExpressionVisualizer(true, true);
			ProcessContext(e.Context, e.LeavingScope, ContextProcessingReason.EnterContext);
		}

		/// <summary>
		/// Needs a document, an adornment host, a scope and at least one view, and uses the first
		/// view for layout. Hidden values are included when toggled on or when the visualizer is
		/// active in this view. The visualizer's own visuals are reconciled on every event, while
		/// element adornments update only when the event carries expression visuals.
		/// </summary>
		private void ExpressionVisualizerEngine_AdornmentsChanged(object sender, ExpressionVisualizerEventArgs e) {
			TextDocument textDocument = e.TextDocument;
			if (textDocument == null)
				return;
			DocumentAdornmentsHost host = textDocument.GetAdornmentsHost();
			if (host == null)
				return;
			IDebugScope scope = e.Scope;
			if (scope == null)
				return;
			var textViews = CodeRush.TextViews.Get(textDocument);
			if (textViews == null || textViews.Length == 0)
				return;
			VisualInfoUpdate visualInfoUpdate = CalculateVisualInfoUpdate(scope, textViews[0], _ShownHiddenValues || ExpressionVisualizerEngine.IsActiveInCurrentView, e.ExpressionVisuals);
			UpdateExpressionVisualizerVisuals(host, e.ExpressionVisualizerVisuals, e.ExpressionVisuals);
			if (e.HasExpressionVisuals)
				UpdateElementAdornments(host, textViews, visualInfoUpdate, scope, e.ActiveRange);
		}

		/// <summary>
		/// Unlike the step handlers, this one closes the visualizer without updating visual info.
		/// It also removes all of the scope's adornments, as when leaving the scope and with no
		/// range spared, before processing the new position.
		/// </summary>
		void Engine_SetNextStatementExecuted(object sender, DebuggerEventArgs e) {
			if (e.Context.Scope == null || e.Context.TextDocument == null)
				return;
			HideShortcutsHint();
			CloseExpressionVisualizer(true, false);
			RemoveAllScopeAdornments(e.Context.TextDocument, e.Context.Scope, this.Options.AnimateLineTransformations ? LineTransformOptions.UseAnimation : LineTransformOptions.None, 
				true, e.Context.ActiveLine, SourceRange.Empty);
			ProcessContext(e.Context, e.LeavingScope, ContextProcessingReason.EnterContext);
		}

		/// <summary>
		/// When the scope is not being left, the context is first processed as LeaveContext with
		/// scopeChanged true. The scope's adornments are then removed, and the ranges are cleared
		/// so the next scope starts empty.
		/// </summary>
		void Engine_ActiveScopeChanged(object sender, DebuggerEventArgs e) {
			if (e.Context.Scope == null || e.Context.TextDocument == null)
				return;
			HideShortcutsHint();
			CloseExpressionVisualizer(true, true);
			if (!e.LeavingScope)
				ProcessContext(e.Context, true, ContextProcessingReason.LeaveContext);
			RemoveAllScopeAdornments(e.Context.TextDocument, e.Context.Scope, this.Options.AnimateLineTransformations ? LineTransformOptions.UseAnimation : LineTransformOptions.None, 
				e.LeavingScope, e.Context.ActiveLine, SourceRange.Empty);
			_CurrentRanges.Clear();
		}
		/// <summary>
		/// Redraws the last context's adornments without asking the engine again. It returns false
		/// when no context is recorded, the active document is a different one, or no host or view
		/// exists, and callers change their flags only when it returns true.
		/// </summary>
		bool UpdateCurrentElementAdornments(bool showHiddenValueAdornments) {
			if (_LastProcessedContext == null)
				return false;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null || _LastProcessedContext == null || textDocument != _LastProcessedContext.TextDocument)
				return false;
			DocumentAdornmentsHost host = textDocument.GetAdornmentsHost();
			if (host == null)
				return false;
			var textViews = CodeRush.TextViews.Get(textDocument);
			if (textViews == null || textViews.Length == 0)
				return false;
			VisualInfoUpdate visualInfoUpdate = CalculateVisualInfoUpdate(_LastProcessedContext.Scope, textViews[0], showHiddenValueAdornments, null);
			UpdateElementAdornments(host, textViews, visualInfoUpdate, _LastProcessedContext.Scope, _LastProcessedContext.StatementRange);
			return true;
		}
		/// <summary>
		/// Delegates to the cache, passing the current options and accumulated ranges.
		/// expressionVisuals is null when UpdateCurrentElementAdornments only redraws.
		/// </summary>
		VisualInfoUpdate CalculateVisualInfoUpdate(IDebugScope scope, TextView view, bool showHiddenVariableAndExpressionValues, IEnumerable<ElementVisualInfo> expressionVisuals) {
			return _VisualsCache.CalculateAdornmentsUpdate(scope, view, Options, _CurrentRanges, showHiddenVariableAndExpressionValues, expressionVisuals);
		}
		/// <summary>
		/// Nothing is applied without a view. The update is anchored at the start line of
		/// currentRange.
		/// </summary>
		void UpdateElementAdornments(DocumentAdornmentsHost host, TextView[] textViews, VisualInfoUpdate visualInfoUpdate, IDebugScope scope, SourceRange currentRange) {
			if (textViews == null || textViews.Length == 0)
				return;
			if (LogDebuggerInfo) {
				DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("UpdateElementAdornments called for {0} frame.", currentRange);
				DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg(new StackTrace(true).ToString());
				DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Frame {0}: Added {1} visual infos", currentRange, visualInfoUpdate.ShownVisualInfoCount);
			}

			// Example: with the animation option on, the options become ApplyImmediately combined
			// with UseAnimation.
			LineTransformOptions lineTransformOptions = LineTransformOptions.ApplyImmediately;
			if (this.Options.AnimateLineTransformations)
				lineTransformOptions |= LineTransformOptions.UseAnimation;
			visualInfoUpdate.ApplyTo(host, textViews, currentRange.Start.Line, _VerticalAnimation, lineTransformOptions);
		}

		/// <summary>
		/// Compares by reference, so the same object means nothing to do. Otherwise the old visuals
		/// are removed from both host and cache, and the new ones, if any, are added to both, with
		/// foreground and background adornments added separately.
		/// </summary>
		void UpdateExpressionVisualizerVisuals(DocumentAdornmentsHost host, ElementVisualInfo expressionVisualizerVisuals, IEnumerable<ElementVisualInfo> expressionVisuals) {
			ElementVisualInfo oldExpressionVisualizerVisual = _VisualsCache.GetExpressionVisualizerVisual();
			if (oldExpressionVisualizerVisual != expressionVisualizerVisuals) {
				if (oldExpressionVisualizerVisual != null) {
					host.RemoveAdornments(oldExpressionVisualizerVisual);
					_VisualsCache.RemoveExpressionVisualizerVisual();
				}
				if (expressionVisualizerVisuals != null) {
					if (expressionVisualizerVisuals.HasAdornments) {
						foreach (TextDocumentAdornment adornment in expressionVisualizerVisuals.Adornments)
							host.AddAdornment(adornment);
					}
					if (expressionVisualizerVisuals.HasBackgroundAdornments) {
						foreach (TextDocumentAdornment adornment in expressionVisualizerVisuals.BackgroundAdornments)
							host.AddBackgroundAdornment(adornment);
					}
					_VisualsCache.AddExpressionVisualizerVisual(expressionVisualizerVisuals);
				}
			}
		}

		/// <summary>
		/// For each cached scope whose file name equals the document's full name, ignoring case,
		/// adornments are removed as when leaving the scope, sparing exceptRange.
		/// </summary>
		void RemoveAllDocumentAdornments(TextDocument textDocument, LineTransformOptions lineTransformOptions, int currentStatementLine, SourceRange exceptRange) {
			if (_VisualsCache == null || textDocument == null)
				return;
			foreach (KeyValuePair<IDebugScope, FrameVisualsInfo> kvp in _VisualsCache.Cache) {
				IDebugScope scope = kvp.Key;
				if (string.Compare(scope.FileName, textDocument.FullName, true) != 0)
					continue;
				RemoveAllScopeAdornments(textDocument, scope, lineTransformOptions, true, currentStatementLine, exceptRange);
			}
		}
		/// <summary>
		/// Removes the adornments of every cached scope as when leaving it, passing 1 as the
		/// current statement line.
		/// </summary>
		void RemoveAllAdornments(LineTransformOptions lineTransformOptions) {
			if (_VisualsCache != null) {
				foreach (KeyValuePair<IDebugScope, FrameVisualsInfo> kvp in _VisualsCache.Cache)
					RemoveAllScopeAdornments(kvp.Key, lineTransformOptions, true, 1);
			}
		}

		/// <summary>
		/// Finds the document from the scope's file name and removes the adornments without sparing
		/// any range.
		/// </summary>
		void RemoveAllScopeAdornments(IDebugScope scope, LineTransformOptions lineTransformOptions, bool leavingScope, int currentStatementLine) {
			if (scope == null)
				return;
			TextDocument textDocument = CodeRush.Documents.GetTextDocument(scope.FileName);
			RemoveAllScopeAdornments(textDocument, scope, lineTransformOptions, leavingScope, currentStatementLine, SourceRange.Empty);
		}

		/// <summary>
		/// Removes the previous/next statement visual first. It then applies the cache's removal
		/// update for the scope to every view of the document.
		/// </summary>
		void RemoveAllScopeAdornments(TextDocument document, IDebugScope scope, LineTransformOptions lineTransformOptions, bool leavingScope, int currentStatementLine, SourceRange exceptRange) {
			if (document == null || scope == null)
				return;
			TextView[] textView = CodeRush.TextViews.Get(document);
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if (host == null)
				return;
			ElementVisualInfo info = _VisualsCache.GetPreviousNextStatementInfo(scope);
			if (info != null)
				host.RemoveAdornments(info);
			_VisualsCache.CalculateAdornmentsRemoval(scope, Options, leavingScope, exceptRange).ApplyTo(host, textView, currentStatementLine, _VerticalAnimation, lineTransformOptions);
		}

		/// <summary>
		/// Rendering path for the engine's results after ProcessContext: draw the adornments,
		/// register the context with the visualizer, then reconsider the hint.
		/// </summary>
		void Engine_ContextProcessed(object sender, DebuggerContextProcessedEventArgs e) {
			TextDocument textDocument = e.TextDocument;
			if (textDocument == null)
				return;
			DocumentAdornmentsHost host = textDocument.GetAdornmentsHost();
			if (host == null)
				return;
			HideShortcutsHint();
			TextView[] textViews = CodeRush.TextViews.Get(textDocument);
			if (textViews == null || textViews.Length == 0)
				return;
			// Hidden values stay shown only across ReprocessContext. Example: shown, then a step
			// arrives with EnterContext, and the flag becomes false.
			_ShownHiddenValues = _ShownHiddenValues && e.Reason == ContextProcessingReason.ReprocessContext;
			VisualInfoUpdate visualInfoUpdate = CalculateVisualInfoUpdate(e.Scope, textViews[0], _ShownHiddenValues, e.ElementVisualInfos);
			UpdateElementAdornments(host, textViews, visualInfoUpdate, e.Scope, e.StatementRange);
			// Registered before TryShowShortcutsHint, whose rows consult
			// ExpressionVisualizerEngine.
			ExpressionVisualizerEngine.RegisterCurrentContext(e.Scope, e.Evaluator, e.VSDebugger, e.DeclarationCache, e.StatementRange, e.ExpressionTrees);
			TryShowShortcutsHint();
		}

		void Engine_DebugStepCompleted(object sender, DebuggerEventArgs e) {
			if (e.Context.StackFrame == null || e.Context.TextDocument == null)
				return;
			HideShortcutsHint();
			CloseExpressionVisualizer(true, true);
			ProcessContext(e.Context, e.LeavingScope, ContextProcessingReason.EnterContext);
		}

		void Engine_BreakpointHit(object sender, DebuggerEventArgs e) {
			if (e.Context.StackFrame == null || e.Context.TextDocument == null)
				return;
			HideShortcutsHint();
			CloseExpressionVisualizer(true, true);
			ProcessContext(e.Context, e.LeavingScope, ContextProcessingReason.EnterContext);
		}

		/// <summary>
		/// StartEngine checks the engine state itself, so both run mode and break mode can call it
		/// when enabled.
		/// </summary>
		void DebuggerVisualizerPlugIn_DebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
			if (!Options.Enabled)
				return;
			StartEngine();
		}
		void DebuggerVisualizerPlugIn_DebuggerEnterBreakMode(DebuggerEnterBreakModeEventArgs ea) {
			if (!Options.Enabled)
				return;
			StartEngine();
		}
		/// <summary>
		/// Stops the engine with debuggerStopped true, then removes the temporary breakpoints,
		/// which the action describes as scoped to one debug session.
		/// </summary>
		void DebuggerVisualizerPlugIn_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
			StopEngine(true);

			// Remove temp breakpoints only
			Engine.RemoveTempBreakpoints();
		}
		/// <summary>
		/// When its page changed, the options are dropped and reloaded. The engine then stops if
		/// disabled, or starts if enabled while in run or break mode.
		/// </summary>
		void DebuggerVisualizerPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if (ea.OptionsPages.Contains(typeof(OptDebuggerVisualizer))) {
				_Options = null;
				if (!Options.Enabled)
					StopEngine(false);
				else if (CodeRush.Debugger.InRunMode || CodeRush.Debugger.InBreakMode)
					StartEngine();
			}
			if (ea.OptionsPages.Contains(typeof(OptCustomExpressions)))
				ReloadCustomExpressions();
			if (ea.OptionsPages.Contains("Visual Experience"))
				SharedImages.Reload();
			if (ea.OptionsPages.Contains("Diagnostics\\Message Log"))
				_MessageLogOptions = null;
		}

		/// <summary>
		/// Collects the default colors again after a theme change. The handler is subscribed only
		/// while the engine runs.
		/// </summary>
		void VSSettings_VSThemeChanged(object sender, EventArgs e) {
			ColorOptions.Current.Colors.CollectDefaultValues();
		}

		/// <summary>
		/// Reads the field, so evaluating this context never creates the visualizer engine.
		/// </summary>
		void ctxExpressionVisualizerActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = _ExpressionVisualizerEngine != null && _ExpressionVisualizerEngine.IsActiveInCurrentView;
		}
		void ctxShowingHiddenValues_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = _ShownHiddenValues;
		}
		/// <summary>
		/// Navigation actions are unavailable while a vertical animation is running.
		/// </summary>
		void actExpressionVisualizerActive_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = ExpressionVisualizerEngine.IsActiveInCurrentView && (_VerticalAnimation == null || !_VerticalAnimation.IsActive);
		}
		void actToggleExpressionValue_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = ExpressionVisualizerEngine.IsActiveInCurrentView;
		}
		void actEnterExpressionVisualizer_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = this.Options.ShowVariableAndExpressionValues && ExpressionVisualizerEngine.CanActivate();
		}
		void actToggleExpressionValuesVisibility_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = Engine.State == EngineState.Started && !ExpressionVisualizerEngine.IsActive;
		}
		void actToggleHiddenExpressionValues_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = Engine.State == EngineState.Started && this.Options.ShowVariableAndExpressionValues && this.Options.ShowVariableAndExpressionValuesMode != ShowExpressionValues.UseLineTransformation;
		}

		/// <summary>
		/// Closes the visualizer without a scope change but updating visual info, then reconsiders
		/// the hint.
		/// </summary>
		void actCloseExpressionVisualizer_Execute(ExecuteEventArgs ea) {
			CloseExpressionVisualizer(false, true);
			TryShowShortcutsHint();
		}
		private void actEnterExpressionVisualizer_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.Activate(CodeRush.TextViews.Active);
			TryShowShortcutsHint();
		}
		void actToggleExpressionValue_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.Toggle();
		}
		void actSelectedValueMoveTop_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.MoveTop();
		}
		void actSelectedValueMoveUp_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.MoveUp();
		}
		void actSelectedValueMoveDown_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.MoveDown();
		}
		void actSelectedValueMoveRight_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.MoveRight();
		}
		void actSelectedValueMoveLeft_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.MoveLeft();
		}

		/// <summary>
		/// Does nothing when the visualizer is inactive. Closing it always clears the hidden-values
		/// flag.
		/// </summary>
		void CloseExpressionVisualizer(bool scopeChanged, bool updateVisualInfo) {
			if (ExpressionVisualizerEngine.IsActive) {
				ExpressionVisualizerEngine.Deactivate(scopeChanged, updateVisualInfo);
				_ShownHiddenValues = false;
			}
		}

		void actEvaluateExpressionValue_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.Evaluate(EvaluateExpressionReason.ManualRefresh);
		}
		void actSwitchToNextExpression_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.FocusNextExpression();
		}
		void actSwitchToPreviousExpression_Execute(ExecuteEventArgs ea) {
			ExpressionVisualizerEngine.FocusPreviousExpression();
		}
		/// <summary>
		/// Flips and saves the visibility option, then redraws the last context without hidden
		/// values.
		/// </summary>
		void actToggleExpressionValuesVisibility_Execute(ExecuteEventArgs ea) {
			this.Options.ShowVariableAndExpressionValues = !this.Options.ShowVariableAndExpressionValues;
			using (DecoupledStorage storage = OptDebuggerVisualizer.Storage)
				DebuggerVisualizerOptions.SaveOptions(storage, Options);
			UpdateCurrentElementAdornments(false);
			TryShowShortcutsHint();
		}
		/// <summary>
		/// With the visualizer active, this only closes it and returns without touching the hint.
		/// Otherwise it redraws with the opposite hidden-values setting and flips the flag only
		/// when the redraw succeeded, so flag and adornments stay in agreement.
		/// </summary>
		void actShowHiddenExpressionValues_Execute(ExecuteEventArgs ea) {
			if (ExpressionVisualizerEngine.IsActive) {
				ExpressionVisualizerEngine.Deactivate(false, true);
				_ShownHiddenValues = false;
				return;
			} else {
				if (_ShownHiddenValues) {
					if (UpdateCurrentElementAdornments(false))
						_ShownHiddenValues = !_ShownHiddenValues;
				} else {
					if (UpdateCurrentElementAdornments(true))
						_ShownHiddenValues = !_ShownHiddenValues;
				}
			}
			TryShowShortcutsHint();
		}

		/// <summary>
		/// Ignored unless the engine is started and the edited document is the last context's
		/// document, or no context is recorded. The edit closes the visualizer without updating
		/// visual info.
		/// </summary>
		void DebuggerVisualizerPlugIn_TextChanged(TextChangedEventArgs ea) {
			if (Engine.State != EngineState.Started || ea.TextDocument == null || _LastProcessedContext != null && ea.TextDocument != _LastProcessedContext.TextDocument)
				return;
			timerEditAndContinue.Stop();
			HideShortcutsHint();
			CloseExpressionVisualizer(false, false);
			SourceRange changedRange = SourceRange.Empty;
			if (ea.ChangeType == TextChangeType.Deletion) {
				changedRange = ea.Deletion;
			} else if (ea.ChangeType == TextChangeType.Insertion) {
				changedRange = ea.Insertion;
			} else if (ea.ChangeType == TextChangeType.Replacement) {
				// Example: replacing 3 characters with 10 at the same start gives an insertion
				// that contains the deletion, so the insertion range is used.
				changedRange = ea.Insertion.Contains(ea.Deletion) ? ea.Insertion : ea.Deletion;
			}
			SourceRange currentRange = _CurrentRanges.ActiveRange;
			LineTransformOptions lineTransformOptions = LineTransformOptions.ApplyImmediately;
			if (this.Options.AnimateLineTransformations)
				lineTransformOptions |= LineTransformOptions.UseAnimation;
			// An edit that starts or ends inside the active range removes all of the document's
			// adornments. Any other edit spares the active range.
			if (currentRange.Contains(changedRange.Start) || currentRange.Contains(changedRange.End))
				// Remove all document adornments
				RemoveAllDocumentAdornments(ea.TextDocument, lineTransformOptions, changedRange.Start.Line, SourceRange.Empty);
			else
				// Remove all document adornments except ones in current scope
				RemoveAllDocumentAdornments(ea.TextDocument, lineTransformOptions, changedRange.Start.Line, currentRange);
			// Restarting the timer means each edit within its 3000 ms interval postpones the tick
			// again.
			Engine.ResetState();
			timerEditAndContinue.Start();
		}
		/// <summary>
		/// While the visualizer is active in the same view, a keyboard move is undone by moving the
		/// caret back to its old point. A mouse click closes the visualizer and places the caret
		/// unless a selection exists. The guard stops these MoveTo calls from reentering.
		/// </summary>
		void DebuggerVisualizerPlugIn_CaretMoved(CaretMovedEventArgs ea) {
			if (Engine.State != EngineState.Started)
				return;
			if (_CaretMovedGuard)
				return;
			_CaretMovedGuard = true;
			try {
				if (ExpressionVisualizerEngine.IsActive) {
					// A move in another view returns early without touching the hint, and finally
					// still clears the guard.
					if (ea.NewPosition.TextView != ExpressionVisualizerEngine.TextView)
						return;
					CaretPosition oldPosition = ea.OldPosition;
					CaretPosition newPosition = ea.NewPosition;
					if (ea.Reason == CaretMovedReason.KeyboardNavigation)
						oldPosition.TextView.Caret.MoveTo(oldPosition.SourcePoint);
					if (ea.Reason == CaretMovedReason.Mouse) {
						// Focus on new location
						CloseExpressionVisualizer(false, true);
						if (!newPosition.TextView.Selection.Exists)
							newPosition.TextView.Caret.MoveTo(newPosition.SourcePoint);
					}
				}
				TryShowShortcutsHint();
			} finally {
				_CaretMovedGuard = false;
			}
		}

		/// <summary>
		/// These names must match those assigned in InitializePlugIn for the skip to take effect.
		/// </summary>
		void EventNexus_AfterActionExecute(ExecuteEventArgs ea) {
			if (ea.Action.ActionName == "ExpressionVisualizerToggleCurrentValue"
					|| ea.Action.ActionName == "ExpressionVisualizerMoveDown"
					|| ea.Action.ActionName == "ExpressionVisualizerOpen"
					|| ea.Action.ActionName == "ExpressionVisualizerClose" 
					|| ea.Action.ActionName == "ToggleExpressionValuesVisibility"
					|| ea.Action.ActionName == "ToggleDebugVisualizer")
				_ShouldStopAnimation = false;
			if (ea.Action.ActionName == "GenerateTestFromRuntime" || ea.Action.ActionName == "UnitTestBuilderClearTests")
				TryShowShortcutsHint();
		}
		/// <summary>
		/// A key press after any other action finishes a running animation.
		/// </summary>
		void EventNexus_KeyPressed(KeyPressedEventArgs ea) {
			if (_ShouldStopAnimation)
				StopAnimation(true);
			_ShouldStopAnimation = true;
		}
		void EventNexus_OptionsDeactivated(EventArgs ea) {
			TryShowShortcutsHint();
		}
		void EventNexus_OptionsActivated(EventArgs ea) {
			HideShortcutsHint();
		}
		void EventNexus_TextViewDeactivated(TextViewEventArgs ea) {
			TryShowShortcutsHint();
		}
		void EventNexus_TextViewActivated(TextViewEventArgs ea) {
			TryShowShortcutsHint();
		}
		/// <summary>
		/// Unsubscribes first, so break-on-exception handling starts only once.
		/// </summary>
		void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
			BreakOnExceptionEngine.Start();
		}

		void actToggleDebugVisualizer_BeforeQueryStatus(QueryStatusEventArgs ea) {
			ea.Action.Latched = Options.Enabled;
		}
		/// <summary>
		/// Saves the toggled option. Outside debug mode it only saves, and a later run or break
		/// mode event starts the engine if enabled.
		/// </summary>
		void actToggleDebugVisualizer_Execute(ExecuteEventArgs ea) {
			Options.Enabled = !Options.Enabled;
			using (DecoupledStorage storage = OptDebuggerVisualizer.Storage)
				DebuggerVisualizerOptions.SaveOptions(storage, Options);
			if (!CodeRush.Context.Satisfied("System\\Debug Mode", false))
				return;
			if (Options.Enabled && Engine.State == EngineState.Stopped)
				StartEngine();
			if (!Options.Enabled && Engine.State == EngineState.Started)
				StopEngine(false);
		}
		void actToggleDebugVisualizer_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = CodeRush.Context.Satisfied("System\\Debug Mode", false);
		}

		/// <summary>
		/// Stopping first makes the timer fire once per burst of edits. When the engine does not
		/// apply the code changes, a clone of the last context is reprocessed as ReprocessContext,
		/// which also keeps hidden values shown. Exceptions are logged rather than thrown from the
		/// tick.
		/// </summary>
		void timerEditAndContinue_Tick(object sender, EventArgs e) {
			timerEditAndContinue.Stop();
			if (_LastProcessedContext == null)
				return;
			try {
				if (!Engine.ApplyCodeChanges())
					ProcessContext(_LastProcessedContext.Clone(), false, ContextProcessingReason.ReprocessContext);
			} catch (Exception ex) {
				DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendException(ex);
			}
		}
		/// <summary>
		/// Hidden and disabled unless a non-empty solution is open.
		/// </summary>
		void actStepOverNoBreakpoints_BeforeQueryStatus(QueryStatusEventArgs ea) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			ea.Action.Invisible = solution == null || solution.IsEmpty;
			ea.Action.Enabled = !ea.Action.Invisible;
		}
		/// <summary>
		/// Disables all breakpoints, steps over, and re-enables exactly those reported as
		/// previously enabled, even if stepping throws. Step out and run to cursor below follow the
		/// same pattern.
		/// </summary>
		void actStepOverNoBreakpoints_Execute(ExecuteEventArgs ea) {
			IEnumerable<BreakpointLocation> previouslyEnabledBreakpoints = CodeRush.Breakpoint.DisableAllBreakpoints();
			try {
				CodeRush.ApplicationObject.Debugger.StepOver(true);
			} finally {
				CodeRush.Breakpoint.EnableBreakpoints(previouslyEnabledBreakpoints);
			}
		}
		/// <summary>
		/// Puts the button beside Step Out. Example: button at 5 and Step Out at 8, so the button
		/// moves to 8; button at 10 and Step Out at 8, so it moves to 9.
		/// </summary>
		void actStepOverNoBreakpoints_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			var stepOut = ea.Container.FindByCommandName("Debug.StepOut");
			if (stepOut != null)
				ea.Button.MoveTo(ea.Button.Index < stepOut.Index ? stepOut.Index : stepOut.Index + 1);
		}
		void actStepOutNoBreakpoints_BeforeQueryStatus(QueryStatusEventArgs ea) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			ea.Action.Invisible = solution == null || solution.IsEmpty || !CodeRush.Debugger.InBreakMode;
			ea.Action.Enabled = !ea.Action.Invisible;
		}
		void actStepOutNoBreakpoints_Execute(ExecuteEventArgs ea) {
			IEnumerable<BreakpointLocation> previouslyEnabledBreakpoints = CodeRush.Breakpoint.DisableAllBreakpoints();
			try {
				CodeRush.ApplicationObject.Debugger.StepOut(true);
			} finally {
				CodeRush.Breakpoint.EnableBreakpoints(previouslyEnabledBreakpoints);
			}
		}
		/// <summary>
		/// Uses the later of Step Out and Step Over Ignoring Breakpoints, the latter found by
		/// caption. Example: indices 8 and 9 give offset 9, so a button at 4 moves to 9.
		/// </summary>
		void actStepOutNoBreakpoints_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			List<int> offsets = new List<int>();
			var stepOut = ea.Container.FindByCommandName("Debug.StepOut");
			if (stepOut != null)
				offsets.Add(stepOut.Index);
			var stepOver = ea.Container.FindByCaption("Step Over Ignoring Breakpoints");
			if (stepOver != null)
				offsets.Add(stepOver.Index);
			if (offsets.Count > 0) {
				int offset = offsets.Max();
				ea.Button.MoveTo(ea.Button.Index < offset ? offset : offset + 1);
			}
		}
		void actRunToCursorNoBreakpoints_Execute(ExecuteEventArgs ea) {
			IEnumerable<BreakpointLocation> previouslyEnabledBreakpoints = CodeRush.Breakpoint.DisableAllBreakpoints();
			try {
				CodeRush.ApplicationObject.Debugger.RunToCursor(true);
			} finally {
				CodeRush.Breakpoint.EnableBreakpoints(previouslyEnabledBreakpoints);
			}
		}
		void actRunToCursorNoBreakpoints_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			var runToCursor = ea.Container.FindByCommandName("Debug.RunToCursor");
			if (runToCursor != null)
				ea.Button.MoveTo(ea.Button.Index < runToCursor.Index ? runToCursor.Index : runToCursor.Index + 1);
		}
		/// <summary>
		/// Shared by the step over action. It is available in break mode or design mode.
		/// </summary>
		void actRunNoBreakpoints_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = CodeRush.Debugger.InBreakMode || CodeRush.Debugger.InDesignMode;
		}
		/// <summary>
		/// Latched exactly when the break-on-exception engine is in the BreakOnAll state.
		/// </summary>
		void actToggleBreakOnException_BeforeQueryStatus(QueryStatusEventArgs ea) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			ea.Action.Invisible = solution == null || solution.IsEmpty;
			ea.Action.Enabled = !ea.Action.Invisible;
			ea.Action.Latched = BreakOnExceptionEngine.State == BreakOnExceptionState.BreakOnAll;
		}
		void actToggleBreakOnException_Execute(ExecuteEventArgs ea) {
			BreakOnExceptionEngine.ToggleState();
		}

		void actToggleBreakOnException_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			var breakOnException = ea.Container.FindByCommandName("Debug.Exceptions");
			if (breakOnException != null)
				ea.Button.MoveTo(ea.Button.Index < breakOnException.Index ? breakOnException.Index : breakOnException.Index + 1);
		}
		void actToggleTempBreakpoint_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = CodeRush.Windows.ActiveType == DevExpress.CodeRush.Core.WindowType.CodeWindow;
		}
		/// <summary>
		/// The caption reads as a temporary breakpoint in design mode and as a thread-scoped
		/// breakpoint otherwise.
		/// </summary>
		void actToggleTempBreakpoint_BeforeQueryStatus(QueryStatusEventArgs ea) {
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			ea.Action.Invisible = solution == null || solution.IsEmpty;
			if (ea.Action.Invisible)
				ea.Action.Enabled = false;
			else
				ea.Action.Enabled = CodeRush.Windows.ActiveType == DevExpress.CodeRush.Core.WindowType.CodeWindow;
			ea.Text = CodeRush.Debugger.InDesignMode ? "Toggle Temp Breakpoint" : "Toggle Breakpoint Scoped To Current Thread";
		}

		/// <summary>
		/// Uses the caret line and offset of the active view, and does nothing without a view or
		/// caret.
		/// </summary>
		void actToggleTempBreakpoint_Execute(ExecuteEventArgs ea) {
			TextView textView = CodeRush.Documents.ActiveTextView;
			if (textView == null)
				return;
			TextViewCaret caret = textView.Caret;
			if (caret == null)
				return;
			Engine.ToggleTempBreakpoint(caret.Line, caret.Offset);
		}
		void actToggleTempBreakpoint_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			var toggleBreakpoint = ea.Container.FindByCommandName("Debug.ToggleBreakpoint");
			if (toggleBreakpoint != null)
				ea.Button.MoveTo(ea.Button.Index < toggleBreakpoint.Index ? toggleBreakpoint.Index : toggleBreakpoint.Index + 1);
		}

		/// <summary>
		/// Uses the typeName parameter when given, falls back to the active type, and does nothing
		/// if neither yields a name.
		/// </summary>
		void actUseCustomExpression_Execute(ExecuteEventArgs ea) {
			string typeName = ea.Action.Parameters.GetString("typeName");
			if (string.IsNullOrEmpty(typeName))
				typeName = GetActiveTypeName();
			if (string.IsNullOrEmpty(typeName))
				return;
			ShowUseCustomExpressionDialog(typeName);
		}
		void actUseCustomExpression_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			ea.Button.MoveToEnd();
		}
		/// <summary>
		/// Visible only in break mode and only when a type name can be found.
		/// </summary>
		void actUseCustomExpression_BeforeQueryStatus(QueryStatusEventArgs ea) {
			if (!CodeRush.Debugger.InBreakMode) {
				ea.Action.Invisible = true;
				return;
			}
			string typeName = GetActiveTypeName();
			ea.Action.Invisible = string.IsNullOrEmpty(typeName);
		}

		/// <summary>
		/// Loads the list from storage and shows the dialog. On OK it saves the list back to the
		/// same storage, refreshes the provider and reprocesses the last context. A null form, when
		/// there is no type or active view, shows nothing.
		/// </summary>
		public void ShowUseCustomExpressionDialog(string type) {
			using (DecoupledStorage storage = OptCustomExpressions.Storage) {
				DynamicExpressionList expressions = new DynamicExpressionList();
				expressions.LoadFromStorage(storage);
				using (AddDynamicExpression addDynamicExpression = GetAddDynamicExpressionForm(expressions, type))
				if (addDynamicExpression != null && addDynamicExpression.ShowDialog(CodeRush.IDE) == DialogResult.OK) {
					expressions.SaveToStorage(storage);
					_CustomExpression.SetExpressions(expressions);
					if (_LastProcessedContext == null)
						return;
					ProcessContext(_LastProcessedContext, false, ContextProcessingReason.ReprocessContext);
				}
			}
		}

		/// <summary>
		/// Example: caret point (120, 40), line height 16 and DistanceToEditPoint 30 give the view
		/// point (90, 56), which is then converted to screen coordinates.
		/// </summary>
		AddDynamicExpression GetAddDynamicExpressionForm(DynamicExpressionList list, string typeName) {
			TextView activeView = CodeRush.TextViews.Active;
			if (CodeRush.StrUtil.IsNullOrEmpty(typeName) || activeView == null || list == null)
				return null;

			AddDynamicExpression result = new AddDynamicExpression(list, typeName);
			Point vPoint = activeView.GetNearestVisiblePoint(CodeRush.Caret.Line, CodeRush.Caret.Offset);
			vPoint.Y += activeView.LineHeight;
			vPoint.X -= result.DistanceToEditPoint;
			Point point = activeView.ToScreenPoint(vPoint);
			result.Location = point;
			return result;
		}

		/// <summary>
		/// Tries the focused visualizer expression first, then the declaration of a type reference,
		/// then the runtime value of a variable or element reference reduced to its base CLR type.
		/// It returns null when none applies.
		/// </summary>
		string GetActiveTypeName() {
			// While the visualizer is active in this view, its answer is returned even when null,
			// and the source element is not tried.
			if (_ExpressionVisualizerEngine != null && ExpressionVisualizerEngine.IsActiveInCurrentView) {
				return GetTypeName(ExpressionVisualizerEngine.FocusedExpression);
			}

			if (CodeRush.Source == null)
				return null;

			TypeReferenceExpression typeReference = CodeRush.Source.Active as TypeReferenceExpression;
			if (typeReference != null) {
				IElement element = typeReference.GetDeclaration(false);
				if (element != null)
					return element.FullName;
			}

			string variableName = null;
			BaseVariable variable = CodeRush.Source.Active as BaseVariable;
			if (variable != null)
				variableName = variable.Name;
			// Falls back to an element reference's name when the active element is not a variable.
			if (string.IsNullOrEmpty(variableName)) {
				ElementReferenceExpression expression = CodeRush.Source.Active as ElementReferenceExpression;
				if (expression != null)
					variableName = expression.Name;
			}
			if (string.IsNullOrEmpty(variableName))
				return null;

			// A name with no runtime value in the current context yields null.
			IRuntimeValue runtimeValue = Engine.GetVariableValue(variableName);
			if (runtimeValue == null)
				return null;
			return DynamicExpressionHelper.GetBaseClrType(runtimeValue.ClrType);
		}

		/// <summary>
		/// A null node yields null, otherwise the base CLR type of its evaluated type.
		/// </summary>
		string GetTypeName(ExpressionTreeNode expressionNode) {
			if (expressionNode == null)
				return null;

			return DynamicExpressionHelper.GetBaseClrType(expressionNode.EvaluatedClrType);
		}

		static void RemoveOldCommands() {
			CodeRush.Command.Delete("CodeRush.ToggleTempBreakpoint");
			CodeRush.Command.Delete("CodeRush.ToggleBreakOnExceptions");
			CodeRush.Command.Delete("CodeRush.StepOutNoBreakpoints");
			CodeRush.Command.Delete("CodeRush.StepOverNoBreakpoints");
			CodeRush.Command.Delete("CodeRush.RunToCursorNoBreakpoints");
			CodeRush.Command.Delete("CodeRush.StepIntoMember");
			CodeRush.Command.Delete("CodeRush.ToggleDebugVisualizer");
		}

		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.Core.Action actEnterExpressionVisualizer;
		private DevExpress.CodeRush.Core.Action actCloseExpressionVisualizer;
		private DevExpress.CodeRush.Core.Action actToggleExpressionValue;
		private DevExpress.CodeRush.Core.Action actToggleHiddenExpressionValues;
		private DevExpress.CodeRush.Core.Action actSelectedValueMoveLeft;
		private DevExpress.CodeRush.Core.Action actSelectedValueMoveRight;
		private DevExpress.CodeRush.Core.Action actSelectedValueMoveUp;
		private DevExpress.CodeRush.Core.Action actSelectedValueMoveDown;
		private DevExpress.CodeRush.Core.Action actSelectedValueMoveTop;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxExpressionVisualizerActive;
		private DevExpress.CodeRush.Core.Action actEvaluateExpressionValue;
		private DevExpress.CodeRush.Core.Action actToggleExpressionValuesVisibility;
		private DevExpress.CodeRush.Core.Action actFocusNextExpression;
		private DevExpress.CodeRush.Core.Action actFocusPreviousExpression;
		private DevExpress.CodeRush.Core.Action actToggleDebugVisualizer;
		private System.Windows.Forms.Timer timerEditAndContinue;
		private DevExpress.CodeRush.Core.Action actStepOverNoBreakpoints;
		private DevExpress.CodeRush.Core.Action actStepOutNoBreakpoints;
		private DevExpress.CodeRush.Core.Action actRunToCursorNoBreakpoints;
		private DevExpress.CodeRush.Core.Action actToggleBreakOnException;
		private DevExpress.CodeRush.Core.Action actToggleTempBreakpoint;
		private DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider semiTransparentEnclosingCharacters;
		private DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider conclusiveBooleanValues;
		private DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider modifiedValues;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxShowingHiddenValues;
		private DevExpress.CodeRush.Extensions.ExpressionDisplayValueProvider stripNamespace;
		private DevExpress.CodeRush.Extensions.ExpressionDisplayValueProvider customExpression;
		private DevExpress.CodeRush.Core.Action actUseCustomExpression;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.Parameter typeNameParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			this.actEnterExpressionVisualizer = new DevExpress.CodeRush.Core.Action(this.components);
			this.actCloseExpressionVisualizer = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleExpressionValue = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleHiddenExpressionValues = new DevExpress.CodeRush.Core.Action(this.components);
			this.actSelectedValueMoveLeft = new DevExpress.CodeRush.Core.Action(this.components);
			this.actSelectedValueMoveRight = new DevExpress.CodeRush.Core.Action(this.components);
			this.actSelectedValueMoveUp = new DevExpress.CodeRush.Core.Action(this.components);
			this.actSelectedValueMoveDown = new DevExpress.CodeRush.Core.Action(this.components);
			this.actSelectedValueMoveTop = new DevExpress.CodeRush.Core.Action(this.components);
			this.ctxExpressionVisualizerActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.actEvaluateExpressionValue = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleExpressionValuesVisibility = new DevExpress.CodeRush.Core.Action(this.components);
			this.actFocusNextExpression = new DevExpress.CodeRush.Core.Action(this.components);
			this.actFocusPreviousExpression = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleDebugVisualizer = new DevExpress.CodeRush.Core.Action(this.components);
			this.timerEditAndContinue = new System.Windows.Forms.Timer(this.components);
			this.actStepOverNoBreakpoints = new DevExpress.CodeRush.Core.Action(this.components);
			this.actStepOutNoBreakpoints = new DevExpress.CodeRush.Core.Action(this.components);
			this.actRunToCursorNoBreakpoints = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleBreakOnException = new DevExpress.CodeRush.Core.Action(this.components);
			this.actToggleTempBreakpoint = new DevExpress.CodeRush.Core.Action(this.components);
			this.semiTransparentEnclosingCharacters = new DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider(this.components);
			this.conclusiveBooleanValues = new DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider(this.components);
			this.modifiedValues = new DevExpress.CodeRush.Extensions.ExpressionDisplayFormatProvider(this.components);
			this.ctxShowingHiddenValues = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.stripNamespace = new DevExpress.CodeRush.Extensions.ExpressionDisplayValueProvider(this.components);
			this.customExpression = new DevExpress.CodeRush.Extensions.ExpressionDisplayValueProvider(this.components);
			this.actUseCustomExpression = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actEnterExpressionVisualizer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCloseExpressionVisualizer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleExpressionValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleHiddenExpressionValues)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxExpressionVisualizerActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actEvaluateExpressionValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleExpressionValuesVisibility)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFocusNextExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFocusPreviousExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleDebugVisualizer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actStepOverNoBreakpoints)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actStepOutNoBreakpoints)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunToCursorNoBreakpoints)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleBreakOnException)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleTempBreakpoint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.semiTransparentEnclosingCharacters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.conclusiveBooleanValues)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.modifiedValues)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxShowingHiddenValues)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.stripNamespace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.customExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actUseCustomExpression)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actEnterExpressionVisualizer
			// 
			this.actEnterExpressionVisualizer.ActionName = "ExpressionVisualizerOpen";
			this.actEnterExpressionVisualizer.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actEnterExpressionVisualizer.Description = "Opens the expression visualizer.";
			this.actEnterExpressionVisualizer.ImageBackColor = System.Drawing.Color.Empty;
			this.actEnterExpressionVisualizer.ToolbarItem.ButtonIsPressed = false;
			this.actEnterExpressionVisualizer.ToolbarItem.Caption = null;
			this.actEnterExpressionVisualizer.ToolbarItem.Image = null;
			this.actEnterExpressionVisualizer.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actEnterExpressionVisualizer_Execute);
			this.actEnterExpressionVisualizer.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actEnterExpressionVisualizer_CheckAvailability);
			// 
			// actCloseExpressionVisualizer
			// 
			this.actCloseExpressionVisualizer.ActionName = "ExpressionVisualizerClose";
			this.actCloseExpressionVisualizer.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actCloseExpressionVisualizer.Description = "Closes the expression visualizer.";
			this.actCloseExpressionVisualizer.ImageBackColor = System.Drawing.Color.Empty;
			this.actCloseExpressionVisualizer.ToolbarItem.ButtonIsPressed = false;
			this.actCloseExpressionVisualizer.ToolbarItem.Caption = null;
			this.actCloseExpressionVisualizer.ToolbarItem.Image = null;
			this.actCloseExpressionVisualizer.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCloseExpressionVisualizer_Execute);
			this.actCloseExpressionVisualizer.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actToggleExpressionValue
			// 
			this.actToggleExpressionValue.ActionName = "ExpressionVisualizerToggleCurrentValue";
			this.actToggleExpressionValue.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleExpressionValue.Description = "Expands/collapses all child expressions.";
			this.actToggleExpressionValue.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleExpressionValue.ToolbarItem.ButtonIsPressed = false;
			this.actToggleExpressionValue.ToolbarItem.Caption = null;
			this.actToggleExpressionValue.ToolbarItem.Image = null;
			this.actToggleExpressionValue.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleExpressionValue_Execute);
			this.actToggleExpressionValue.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleExpressionValue_CheckAvailability);
			// 
			// actToggleHiddenExpressionValues
			// 
			this.actToggleHiddenExpressionValues.ActionName = "ToggleHiddenExpressionValues";
			this.actToggleHiddenExpressionValues.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleHiddenExpressionValues.Description = "Shows/hides expression values which are hidden because require line transformation.";
			this.actToggleHiddenExpressionValues.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleHiddenExpressionValues.ToolbarItem.ButtonIsPressed = false;
			this.actToggleHiddenExpressionValues.ToolbarItem.Caption = null;
			this.actToggleHiddenExpressionValues.ToolbarItem.Image = null;
			this.actToggleHiddenExpressionValues.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowHiddenExpressionValues_Execute);
			this.actToggleHiddenExpressionValues.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleHiddenExpressionValues_CheckAvailability);
			// 
			// actSelectedValueMoveLeft
			// 
			this.actSelectedValueMoveLeft.ActionName = "ExpressionVisualizerMoveLeft";
			this.actSelectedValueMoveLeft.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSelectedValueMoveLeft.Description = "Activates the expression to the left.";
			this.actSelectedValueMoveLeft.ImageBackColor = System.Drawing.Color.Empty;
			this.actSelectedValueMoveLeft.ToolbarItem.ButtonIsPressed = false;
			this.actSelectedValueMoveLeft.ToolbarItem.Caption = null;
			this.actSelectedValueMoveLeft.ToolbarItem.Image = null;
			this.actSelectedValueMoveLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectedValueMoveLeft_Execute);
			this.actSelectedValueMoveLeft.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actSelectedValueMoveRight
			// 
			this.actSelectedValueMoveRight.ActionName = "ExpressionVisualizerMoveRight";
			this.actSelectedValueMoveRight.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSelectedValueMoveRight.Description = "Activates the expression to the right.";
			this.actSelectedValueMoveRight.ImageBackColor = System.Drawing.Color.Empty;
			this.actSelectedValueMoveRight.ToolbarItem.ButtonIsPressed = false;
			this.actSelectedValueMoveRight.ToolbarItem.Caption = null;
			this.actSelectedValueMoveRight.ToolbarItem.Image = null;
			this.actSelectedValueMoveRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectedValueMoveRight_Execute);
			this.actSelectedValueMoveRight.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actSelectedValueMoveUp
			// 
			this.actSelectedValueMoveUp.ActionName = "ExpressionVisualizerMoveUp";
			this.actSelectedValueMoveUp.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSelectedValueMoveUp.Description = "Activates the parent expression.";
			this.actSelectedValueMoveUp.ImageBackColor = System.Drawing.Color.Empty;
			this.actSelectedValueMoveUp.ToolbarItem.ButtonIsPressed = false;
			this.actSelectedValueMoveUp.ToolbarItem.Caption = null;
			this.actSelectedValueMoveUp.ToolbarItem.Image = null;
			this.actSelectedValueMoveUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectedValueMoveUp_Execute);
			this.actSelectedValueMoveUp.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actSelectedValueMoveDown
			// 
			this.actSelectedValueMoveDown.ActionName = "ExpressionVisualizerMoveDown";
			this.actSelectedValueMoveDown.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSelectedValueMoveDown.Description = "Activates the first child expression.";
			this.actSelectedValueMoveDown.ImageBackColor = System.Drawing.Color.Empty;
			this.actSelectedValueMoveDown.ToolbarItem.ButtonIsPressed = false;
			this.actSelectedValueMoveDown.ToolbarItem.Caption = null;
			this.actSelectedValueMoveDown.ToolbarItem.Image = null;
			this.actSelectedValueMoveDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectedValueMoveDown_Execute);
			this.actSelectedValueMoveDown.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actSelectedValueMoveTop
			// 
			this.actSelectedValueMoveTop.ActionName = "ExpressionVisualizerMoveTop";
			this.actSelectedValueMoveTop.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSelectedValueMoveTop.Description = "Activates the top expression.";
			this.actSelectedValueMoveTop.ImageBackColor = System.Drawing.Color.Empty;
			this.actSelectedValueMoveTop.ToolbarItem.ButtonIsPressed = false;
			this.actSelectedValueMoveTop.ToolbarItem.Caption = null;
			this.actSelectedValueMoveTop.ToolbarItem.Image = null;
			this.actSelectedValueMoveTop.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectedValueMoveTop_Execute);
			this.actSelectedValueMoveTop.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// ctxExpressionVisualizerActive
			// 
			this.ctxExpressionVisualizerActive.Description = "Satisfied when expression visualizer is active while debugging.";
			this.ctxExpressionVisualizerActive.DisplayName = "Expression Visualizer is Active";
			this.ctxExpressionVisualizerActive.ProviderName = "System\\Expression Visualizer is Active";
			this.ctxExpressionVisualizerActive.Register = true;
			this.ctxExpressionVisualizerActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxExpressionVisualizerActive_ContextSatisfied);
			// 
			// actEvaluateExpressionValue
			// 
			this.actEvaluateExpressionValue.ActionName = "ExpressionVisualizerEvaluateCurrentValue";
			this.actEvaluateExpressionValue.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actEvaluateExpressionValue.Description = "Evaluates calls with potential side effects.";
			this.actEvaluateExpressionValue.ImageBackColor = System.Drawing.Color.Empty;
			this.actEvaluateExpressionValue.ToolbarItem.ButtonIsPressed = false;
			this.actEvaluateExpressionValue.ToolbarItem.Caption = null;
			this.actEvaluateExpressionValue.ToolbarItem.Image = null;
			this.actEvaluateExpressionValue.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actEvaluateExpressionValue_Execute);
			this.actEvaluateExpressionValue.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actToggleExpressionValuesVisibility
			// 
			this.actToggleExpressionValuesVisibility.ActionName = "ToggleExpressionValuesVisibility";
			this.actToggleExpressionValuesVisibility.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleExpressionValuesVisibility.Description = "Shows/hides values of expressions and variables";
			this.actToggleExpressionValuesVisibility.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleExpressionValuesVisibility.ToolbarItem.ButtonIsPressed = false;
			this.actToggleExpressionValuesVisibility.ToolbarItem.Caption = null;
			this.actToggleExpressionValuesVisibility.ToolbarItem.Image = null;
			this.actToggleExpressionValuesVisibility.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleExpressionValuesVisibility_Execute);
			this.actToggleExpressionValuesVisibility.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleExpressionValuesVisibility_CheckAvailability);
			// 
			// actFocusNextExpression
			// 
			this.actFocusNextExpression.ActionName = "ExpressionVisualizerFocusNextExpression";
			this.actFocusNextExpression.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFocusNextExpression.Description = "Activates next expression in the current statement.";
			this.actFocusNextExpression.ImageBackColor = System.Drawing.Color.Empty;
			this.actFocusNextExpression.ToolbarItem.ButtonIsPressed = false;
			this.actFocusNextExpression.ToolbarItem.Caption = null;
			this.actFocusNextExpression.ToolbarItem.Image = null;
			this.actFocusNextExpression.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSwitchToNextExpression_Execute);
			this.actFocusNextExpression.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actFocusPreviousExpression
			// 
			this.actFocusPreviousExpression.ActionName = "ExpressionVisualizerFocusPreviousExpression";
			this.actFocusPreviousExpression.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actFocusPreviousExpression.Description = "Activates previous expression in the current statement.";
			this.actFocusPreviousExpression.ImageBackColor = System.Drawing.Color.Empty;
			this.actFocusPreviousExpression.ToolbarItem.ButtonIsPressed = false;
			this.actFocusPreviousExpression.ToolbarItem.Caption = null;
			this.actFocusPreviousExpression.ToolbarItem.Image = null;
			this.actFocusPreviousExpression.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSwitchToPreviousExpression_Execute);
			this.actFocusPreviousExpression.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actExpressionVisualizerActive_CheckAvailability);
			// 
			// actToggleDebugVisualizer
			// 
			this.actToggleDebugVisualizer.ActionName = "ToggleDebugVisualizer";
			this.actToggleDebugVisualizer.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleDebugVisualizer.Description = "Enables/disables Debug Visualizer";
			this.actToggleDebugVisualizer.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleDebugVisualizer.ImageIndex = 508;
			this.actToggleDebugVisualizer.RegisterInVS = true;
			this.actToggleDebugVisualizer.ToolbarItem.ButtonIsPressed = false;
			this.actToggleDebugVisualizer.ToolbarItem.Caption = "Debug Visualizer";
			this.actToggleDebugVisualizer.ToolbarItem.Image = null;
			this.actToggleDebugVisualizer.ToolbarItem.ImageIndex = 508;
			this.actToggleDebugVisualizer.ToolbarItem.Index = 0;
			this.actToggleDebugVisualizer.ToolbarItem.PlaceIntoToolbar = true;
			this.actToggleDebugVisualizer.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actToggleDebugVisualizer.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleDebugVisualizer_Execute);
			this.actToggleDebugVisualizer.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleDebugVisualizer_BeforeQueryStatus);
			this.actToggleDebugVisualizer.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleDebugVisualizer_CheckAvailability);
			// 
			// timerEditAndContinue
			// 
			this.timerEditAndContinue.Interval = 3000;
			this.timerEditAndContinue.Tick += new System.EventHandler(this.timerEditAndContinue_Tick);
			// 
			// actStepOverNoBreakpoints
			// 
			this.actStepOverNoBreakpoints.ActionName = "StepOverNoBreakpoints";
			this.actStepOverNoBreakpoints.ButtonText = "Step Over Ignoring Breakpoints";
			this.actStepOverNoBreakpoints.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.DebugMenu;
			this.actStepOverNoBreakpoints.Description = "Steps over current statement ignoring all breakpoints";
			this.actStepOverNoBreakpoints.ImageBackColor = System.Drawing.Color.Empty;
			this.actStepOverNoBreakpoints.ImageIndex = 512;
			this.actStepOverNoBreakpoints.Position = 29;
			this.actStepOverNoBreakpoints.RegisterInVS = true;
			this.actStepOverNoBreakpoints.SyncCRAndVSShortcuts = true;
			this.actStepOverNoBreakpoints.ToolbarItem.BeginGroup = true;
			this.actStepOverNoBreakpoints.ToolbarItem.ButtonIsPressed = false;
			this.actStepOverNoBreakpoints.ToolbarItem.Caption = "Step Over Ignoring Breakpoints";
			this.actStepOverNoBreakpoints.ToolbarItem.Image = null;
			this.actStepOverNoBreakpoints.ToolbarItem.ImageIndex = 512;
			this.actStepOverNoBreakpoints.ToolbarItem.Index = 1;
			this.actStepOverNoBreakpoints.ToolbarItem.PlaceIntoToolbar = true;
			this.actStepOverNoBreakpoints.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actStepOverNoBreakpoints.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actStepOverNoBreakpoints_Execute);
			this.actStepOverNoBreakpoints.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actStepOverNoBreakpoints_BeforeQueryStatus);
			this.actStepOverNoBreakpoints.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actRunNoBreakpoints_CheckAvailability);
			this.actStepOverNoBreakpoints.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actStepOverNoBreakpoints_PositionMenuButton);
			// 
			// actStepOutNoBreakpoints
			// 
			this.actStepOutNoBreakpoints.ActionName = "StepOutNoBreakpoints";
			this.actStepOutNoBreakpoints.ButtonText = "Step Out Ignoring Breakpoints";
			this.actStepOutNoBreakpoints.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.DebugMenu;
			this.actStepOutNoBreakpoints.Description = "Steps out of current call ignoring all breakpoints";
			this.actStepOutNoBreakpoints.ImageBackColor = System.Drawing.Color.Empty;
			this.actStepOutNoBreakpoints.ImageIndex = 511;
			this.actStepOutNoBreakpoints.Position = 30;
			this.actStepOutNoBreakpoints.RegisterInVS = true;
			this.actStepOutNoBreakpoints.SyncCRAndVSShortcuts = true;
			this.actStepOutNoBreakpoints.ToolbarItem.ButtonIsPressed = false;
			this.actStepOutNoBreakpoints.ToolbarItem.Caption = "Step Out Ignoring Breakpoints";
			this.actStepOutNoBreakpoints.ToolbarItem.Image = null;
			this.actStepOutNoBreakpoints.ToolbarItem.ImageIndex = 511;
			this.actStepOutNoBreakpoints.ToolbarItem.Index = 2;
			this.actStepOutNoBreakpoints.ToolbarItem.PlaceIntoToolbar = true;
			this.actStepOutNoBreakpoints.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actStepOutNoBreakpoints.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actStepOutNoBreakpoints_Execute);
			this.actStepOutNoBreakpoints.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actStepOutNoBreakpoints_BeforeQueryStatus);
			this.actStepOutNoBreakpoints.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actStepOutNoBreakpoints_PositionMenuButton);
			// 
			// actRunToCursorNoBreakpoints
			// 
			this.actRunToCursorNoBreakpoints.ActionName = "RunToCursorNoBreakpoints";
			this.actRunToCursorNoBreakpoints.ButtonText = "Run To Cursor Ignoring Breakpoints";
			this.actRunToCursorNoBreakpoints.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actRunToCursorNoBreakpoints.Description = "Runs program to cursor position ignoring all breakpoints";
			this.actRunToCursorNoBreakpoints.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunToCursorNoBreakpoints.ImageIndex = 510;
			this.actRunToCursorNoBreakpoints.Position = 55;
			this.actRunToCursorNoBreakpoints.RegisterInVS = true;
			this.actRunToCursorNoBreakpoints.SyncCRAndVSShortcuts = true;
			this.actRunToCursorNoBreakpoints.ToolbarItem.ButtonIsPressed = false;
			this.actRunToCursorNoBreakpoints.ToolbarItem.Caption = "Run To Cursor Ignoring Breakpoints";
			this.actRunToCursorNoBreakpoints.ToolbarItem.Image = null;
			this.actRunToCursorNoBreakpoints.ToolbarItem.ImageIndex = 510;
			this.actRunToCursorNoBreakpoints.ToolbarItem.Index = 3;
			this.actRunToCursorNoBreakpoints.ToolbarItem.PlaceIntoToolbar = true;
			this.actRunToCursorNoBreakpoints.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actRunToCursorNoBreakpoints.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunToCursorNoBreakpoints_Execute);
			this.actRunToCursorNoBreakpoints.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actRunToCursorNoBreakpoints_PositionMenuButton);
			// 
			// actToggleBreakOnException
			// 
			this.actToggleBreakOnException.ActionName = "ToggleBreakOnExceptions";
			this.actToggleBreakOnException.ButtonText = "Break On All CLR Exceptions";
			this.actToggleBreakOnException.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.DebugMenu;
			this.actToggleBreakOnException.Description = "Toggles \"Break on all CLR exceptions\" VS setting";
			this.actToggleBreakOnException.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleBreakOnException.ImageIndex = 506;
			this.actToggleBreakOnException.Position = 19;
			this.actToggleBreakOnException.RegisterInVS = true;
			this.actToggleBreakOnException.SyncCRAndVSShortcuts = true;
			this.actToggleBreakOnException.ToolbarItem.BeginGroup = true;
			this.actToggleBreakOnException.ToolbarItem.ButtonIsPressed = false;
			this.actToggleBreakOnException.ToolbarItem.Caption = "Break On All CLR Exceptions";
			this.actToggleBreakOnException.ToolbarItem.Image = null;
			this.actToggleBreakOnException.ToolbarItem.ImageIndex = 506;
			this.actToggleBreakOnException.ToolbarItem.Index = 6;
			this.actToggleBreakOnException.ToolbarItem.PlaceIntoToolbar = true;
			this.actToggleBreakOnException.ToolbarItem.ToolbarName = "CodeRush Debug";
			this.actToggleBreakOnException.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleBreakOnException_Execute);
			this.actToggleBreakOnException.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleBreakOnException_BeforeQueryStatus);
			this.actToggleBreakOnException.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actToggleBreakOnException_PositionMenuButton);
			// 
			// actToggleTempBreakpoint
			// 
			this.actToggleTempBreakpoint.ActionName = "ToggleTempBreakpoint";
			this.actToggleTempBreakpoint.ButtonText = "Toggle Temp Breakpoint";
			this.actToggleTempBreakpoint.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.DebugMenu;
			this.actToggleTempBreakpoint.Description = "Toggles breakpoint scoped to current thread and debug session";
			this.actToggleTempBreakpoint.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleTempBreakpoint.ImageIndex = 471;
			this.actToggleTempBreakpoint.Position = 34;
			this.actToggleTempBreakpoint.RegisterInVS = true;
			this.actToggleTempBreakpoint.SyncCRAndVSShortcuts = true;
			this.actToggleTempBreakpoint.ToolbarItem.ButtonIsPressed = false;
			this.actToggleTempBreakpoint.ToolbarItem.Caption = "Toggle Temp Breakpoint";
			this.actToggleTempBreakpoint.ToolbarItem.Image = null;
			this.actToggleTempBreakpoint.ToolbarItem.ImageIndex = 471;
			this.actToggleTempBreakpoint.ToolbarItem.Index = 5;
			this.actToggleTempBreakpoint.ToolbarItem.PlaceIntoToolbar = true;
			this.actToggleTempBreakpoint.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actToggleTempBreakpoint.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleTempBreakpoint_Execute);
			this.actToggleTempBreakpoint.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleTempBreakpoint_BeforeQueryStatus);
			this.actToggleTempBreakpoint.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actToggleTempBreakpoint_CheckAvailability);
			this.actToggleTempBreakpoint.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actToggleTempBreakpoint_PositionMenuButton);
			// 
			// semiTransparentEnclosingCharacters
			// 
			this.semiTransparentEnclosingCharacters.Description = "";
			this.semiTransparentEnclosingCharacters.ProviderName = "SemiTransparentEnclosingCharacters";
			this.semiTransparentEnclosingCharacters.Register = true;
			// 
			// conclusiveBooleanValues
			// 
			this.conclusiveBooleanValues.Description = "Emphasizes boolean values which are conlusive for parent value (e.g. first true in set or ||).";
			this.conclusiveBooleanValues.ProviderName = "ConclusiveBooleanValue";
			this.conclusiveBooleanValues.Register = true;
			// 
			// modifiedValues
			// 
			this.modifiedValues.Description = "Draws modified values with different color.";
			this.modifiedValues.ProviderName = "ModifiedValue";
			this.modifiedValues.Register = true;
			// 
			// ctxShowingHiddenValues
			// 
			this.ctxShowingHiddenValues.Description = "Satisfied when user toggled on hidden expression values while debugging.";
			this.ctxShowingHiddenValues.DisplayName = "Hidden Expression Values are Shown";
			this.ctxShowingHiddenValues.ProviderName = "System\\Hidden Expression Values are Shown";
			this.ctxShowingHiddenValues.Register = true;
			this.ctxShowingHiddenValues.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxShowingHiddenValues_ContextSatisfied);
			// 
			// stripNamespace
			// 
			this.stripNamespace.Description = "";
			this.stripNamespace.ProviderName = "StripNamespace";
			this.stripNamespace.Register = true;
			// 
			// customExpression
			// 
			this.customExpression.Description = "Displays custom expression defined by user.";
			this.customExpression.ProviderName = "CustomExpression";
			this.customExpression.Register = true;
			// 
			// actUseCustomExpression
			// 
			this.actUseCustomExpression.ActionName = "UseCustomExpression";
			this.actUseCustomExpression.ButtonText = "Use Custom Expression";
			this.actUseCustomExpression.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.EditorContext;
			this.actUseCustomExpression.Description = "Allows to define custom expression for type visualization";
			this.actUseCustomExpression.ImageBackColor = System.Drawing.Color.Empty;
			typeNameParameter.DefaultValue = "";
			typeNameParameter.Description = "Full name of CLR type to edit custom expression for.";
			typeNameParameter.Name = "typeName";
			typeNameParameter.Optional = true;
			this.actUseCustomExpression.Parameters.Add(typeNameParameter);
			this.actUseCustomExpression.RegisterInVS = true;
			this.actUseCustomExpression.SyncCRAndVSShortcuts = true;
			this.actUseCustomExpression.ToolbarItem.ButtonIsPressed = false;
			this.actUseCustomExpression.ToolbarItem.Caption = null;
			this.actUseCustomExpression.ToolbarItem.Image = null;
			this.actUseCustomExpression.ToolbarItem.ToolbarName = null;
			this.actUseCustomExpression.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actUseCustomExpression_Execute);
			this.actUseCustomExpression.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actUseCustomExpression_BeforeQueryStatus);
			this.actUseCustomExpression.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actUseCustomExpression_PositionMenuButton);
			// 
			// DebuggerVisualizerPlugIn
			// 
			this.DebuggerEnterBreakMode += new DevExpress.CodeRush.Core.DebuggerEnterBreakModeHandler(this.DebuggerVisualizerPlugIn_DebuggerEnterBreakMode);
			this.DebuggerEnterDesignMode += new DevExpress.CodeRush.Core.DebuggerEnterDesignModeHandler(this.DebuggerVisualizerPlugIn_DebuggerEnterDesignMode);
			this.DebuggerEnterRunMode += new DevExpress.CodeRush.Core.DebuggerEnterRunModeHandler(this.DebuggerVisualizerPlugIn_DebuggerEnterRunMode);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.DebuggerVisualizerPlugIn_OptionsChanged);
			this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.DebuggerVisualizerPlugIn_TextChanged);
			this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.DebuggerVisualizerPlugIn_CaretMoved);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actEnterExpressionVisualizer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCloseExpressionVisualizer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleExpressionValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleHiddenExpressionValues)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectedValueMoveTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxExpressionVisualizerActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actEvaluateExpressionValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleExpressionValuesVisibility)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFocusNextExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFocusPreviousExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleDebugVisualizer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actStepOverNoBreakpoints)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actStepOutNoBreakpoints)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRunToCursorNoBreakpoints)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleBreakOnException)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleTempBreakpoint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.semiTransparentEnclosingCharacters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.conclusiveBooleanValues)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.modifiedValues)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxShowingHiddenValues)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.stripNamespace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.customExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actUseCustomExpression)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
