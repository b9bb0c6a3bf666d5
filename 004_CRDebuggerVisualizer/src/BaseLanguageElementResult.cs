/*
 * Evaluates a piece of source code through the debugger and tracks whether its shown value went
 * stale or changed since the previous evaluation. Evaluate asks the subclass for the code text,
 * runs it through EvaluateCode, then either keeps the new result or marks the old one stale. It
 * raises Changed on a first evaluation or a value change. Clear resets the result and reports a
 * change only if something had been evaluated.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Diagnostics.DebugMode;
using DevExpress.CodeRush.Diagnostics;

namespace CR_DebuggerVisualizer {
	abstract class BaseLanguageElementResult : BaseResult {
		bool _IsModified;
		/// <summary>
		/// Set when a statement-leave re-evaluation comes back missing, out of scope or in error,
		/// so the old value stays but a later change from it is not flagged as modified.
		/// </summary>
		bool _IsStale;
		/// <summary>
		/// When false, evaluation runs only if the options allow side effects.
		/// </summary>
		bool _CanAutomaticallyEvaluateWithDebugger;

		public BaseLanguageElementResult(string sourceCode, bool canAutomaticallyEvaluateWithDebugger)
			: base(sourceCode) {
				_CanAutomaticallyEvaluateWithDebugger = canAutomaticallyEvaluateWithDebugger;
		}
		public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			if(evaluator == null)
				return;
			bool wasEvaluated = IsEvaluated;
			bool wasStale = _IsStale;
			string oldValue = Value; // must be retrieved before evaluate, otherwise it will return a new value
			string codeCandidate = GetCodeToEvaluate(vsDebugger, cache);
			if(DebuggerVisualizerPlugIn.LogDebuggerInfo)
				Log.SendMsg("Attempted to evaluate \"{0}\" because of {1}", codeCandidate, reason);
			// A manual refresh always permits side effects, which also lets it pass the guard
			// below.
			if(reason == EvaluateExpressionReason.ManualRefresh)
				options |= EvaluationOptions.AllowSideEffects;
			if(!options.HasFlag(EvaluationOptions.AllowSideEffects) && !_CanAutomaticallyEvaluateWithDebugger)
				return;
			IEvaluationResult candidate = EvaluateCode(evaluator, codeCandidate, options);
			// On leaving a statement, an already shown value is replaced only by a clean result; a
			// side-effecting candidate changes neither Result nor the stale flag.
			if(wasEvaluated && reason == EvaluateExpressionReason.CurrentStatementLeave) {
				if(candidate == null || candidate.IsOutOfScope)
					_IsStale = true;
				else if(!candidate.HasSideEffects) {
					if(candidate.IsError)
						_IsStale = true;
					else {
						_IsStale = false;
						Result = candidate;
					}
				}
			}
			else {
				// For other reasons an out-of-scope candidate is dropped, while a null candidate
				// clears Result.
				if(candidate == null || !candidate.IsOutOfScope) {
					_IsStale = false;
					Result = candidate;
				}
			}
			// Example: old "1", new "2", previously evaluated and not stale gives modified; had it
			// been stale, the change is not flagged.
			_IsModified = wasEvaluated && !wasStale && oldValue != Value;
			if(!wasEvaluated || IsModified)
				OnChanged(EventArgs.Empty);
		}
		public override void Clear() {
			bool wasEvaluated = IsEvaluated;
			base.Clear();
			// Modified here means Clear actually discarded an evaluated result.
			_IsModified = wasEvaluated != IsEvaluated;
			if(IsModified)
				OnChanged(EventArgs.Empty);
		}
		public override bool IsModified {
			get { return _IsModified; }
		}
	}
}
