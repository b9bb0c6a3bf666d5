/*
 * Shows an out or ref argument as two values, the one before the call and the one after it.
 * Entering the statement evaluates the argument, moves that result into _CurrentResult and clears
 * Result. Leaving the statement evaluates again and stores the outcome in Result as the future
 * value. While only the current value exists, Value reads as the current value followed by " → ?"
 * and EvaluationWaitingForSecondPhase is true. Once both exist, Format draws the current value, an
 * arrow and the future value, and the argument counts as modified when the two differ.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Diagnostics;

namespace CR_DebuggerVisualizer {
	[DebuggerDisplay("{_ExpressionInfo.SourceCode}")]
	class OutRefArgumentExpressionResult : BaseLanguageElementResult, IHaveCurrentAndFutureValues {
		readonly ExpressionInfo _ExpressionInfo;
		/// <summary>
		/// Value captured when the statement was entered; null outside an enter/leave pair and
		/// after other reasons except a manual refresh.
		/// </summary>
		IEvaluationResult _CurrentResult;
		bool _IsModifiedCurrentValue;
		public OutRefArgumentExpressionResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
			: base(expressionInfo.SourceCode, canAutomaticallyEvaluateWithDebugger) {
				_ExpressionInfo = expressionInfo;
		}
		public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			IEvaluationResult currentResult = null;
			// Result briefly holds the entering value and _CurrentResult is cleared, so
			// base.Evaluate treats it as the previous value and Value returns the plain value
			// instead of the arrow form.
			if(reason == EvaluateExpressionReason.CurrentStatementLeave) {
				currentResult = _CurrentResult;
				Result = _CurrentResult;
				_CurrentResult = null;
			}
			base.Evaluate(evaluator, vsDebugger, cache, reason, options);
			if(reason == EvaluateExpressionReason.CurrentStatementEnter) {
				// Captures only when no current value is held yet; otherwise the new evaluation
				// stays in Result.
				if(_CurrentResult == null) {
					_CurrentResult = Result;
					_IsModifiedCurrentValue = base.IsModified;
					Result = null;
				}
			}
			else if(reason == EvaluateExpressionReason.CurrentStatementLeave)
				_CurrentResult = currentResult;
			else if(reason != EvaluateExpressionReason.ManualRefresh)
				_CurrentResult = null;
		}
		public override void Initialize(IExpressionResult result) {
			OutRefArgumentExpressionResult resultCandidate = result as OutRefArgumentExpressionResult;
			if(resultCandidate == null)
				return;
			// Takes the other instance's future value, or its current one if no future exists yet.
			Result = resultCandidate.Result ?? resultCandidate._CurrentResult;
		}
		public override IEnumerable<FormattedString> Format(IColorOptions options, bool isConclusiveBoolean) {
			if(DrawCurrentAndFutureValues) {
				List<FormattedString> resultCandidate = new List<FormattedString>();
				IRuntimeValue currentValue = GetCurrentRuntimeValue();
				// Both values are formatted without conclusive-boolean or side-effect styling; the
				// future one also receives the question-mark string.
				resultCandidate.AddRange(CodeRush.DebugVisualizer.GetFormattedValue(currentValue, IsModifiedCurrentValue, false, false, options.ExpressionValueFont, options.ExpressionValueValueTextColor));
				resultCandidate.Add(options.ArrowFormattedString);
				IRuntimeValue futureValue = GetFutureRuntimeValue();
				resultCandidate.AddRange(CodeRush.DebugVisualizer.GetFormattedValue(futureValue, IsModifiedFutureValue, false, false, options.ExpressionValueFont, options.ExpressionValueValueTextColor, options.QuestionMarkFormattedString));
				return resultCandidate;
			}
			return base.Format(options, isConclusiveBoolean);
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _ExpressionInfo.GetCodeToEvaluate(vsDebugger, cache);
		}
		public override string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			// The argument is always shown as its own source text, never as generated value code.
			return SourceCode;
		}
		public override string Value {
			get {
				if(_CurrentResult != null && Result == null)
					return _CurrentResult.Value + " → ?";
				if(_CurrentResult == null)
					return base.Value;
				return _CurrentResult.Value + " → " + base.Value;
			}
		}
		public override string Type {
			get {
				// Type comes from the current value when present, otherwise from Result.
				IEvaluationResult currentResult = _CurrentResult ?? Result;
				if(!IsEvaluated || currentResult == null || !currentResult.HasValue)
					return string.Empty;
				if(!IsEvaluated)
					return string.Empty;
				return currentResult.Value.Type;
			}
		}
		public override bool IsEvaluated {
			get {
				// Evaluated if the future value is evaluated or a side-effect-free current value
				// exists.
				return base.IsEvaluated || (_CurrentResult != null && !_CurrentResult.HasSideEffects);
			}
		}
		public override bool IsMeaningfulValue { get { return true; } }
		public override bool IsMeaningful(string value) { return true; }
		public override bool IsModified { get { return IsModifiedFutureValue; } }
		public override bool EvaluationWaitingForSecondPhase { get { return _CurrentResult != null && Result == null; } }
		public override bool EvaluationDependsOnParent { get { return true; } }
		#region IHaveCurrentAndFutureValues members
		public string CurrentValue {
			get {
				if(_CurrentResult == null)
					return string.Empty;
				return _CurrentResult.Value.Value;
			}
		}
		public string FutureValue {
			get {
				if(Result == null)
					return string.Empty;
				return Result.Value.Value;
			}
		}
		public bool DrawCurrentAndFutureValues {
			get { return _CurrentResult != null; }
		}
		public bool IsModifiedCurrentValue {
			get { return _CurrentResult != null && _IsModifiedCurrentValue; }
		}
		/// <summary>
		/// Example: current "0" and future "5" gives modified; without both values, the base
		/// leave-time comparison decides.
		/// </summary>
		public bool IsModifiedFutureValue {
			get {
				if(_CurrentResult != null && Result != null)
					return CurrentValue != FutureValue;
				return base.IsModified;
			}
		}
		public IRuntimeValue GetCurrentRuntimeValue() {
			if(_CurrentResult == null)
				return null;
			return _CurrentResult.Value;
		}
		public IRuntimeValue GetFutureRuntimeValue() {
			if(Result == null)
				return null;
			return Result.Value;
		}
		#endregion
	}
}
