/*
 * Presents a fixed text value as a finished debugger expression result, so it can be displayed
 * next to real evaluated results. Nothing is ever evaluated: the evaluation members do nothing,
 * and the status flags return constants. Formatting wraps the stored text, together with those
 * flags, into a runtime value and hands it to CodeRush's debug visualizer together with the font
 * and colour from the caller's options.
 */
using System;

using DevExpress.CodeRush.Core;
using System.Linq;
using System.Collections.Generic;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
	internal class StringExpressionResult : IExpressionResult {
		readonly string _Value;
		readonly bool _IsModified;

		/// <summary>
		/// Marks the value as unmodified, so it is not formatted as a changed value.
		/// </summary>
		public StringExpressionResult(string value) : this(value, false) {

		}
		public StringExpressionResult(string value, bool isModified) {
			_Value = value;
			_IsModified = isModified;
		}
		#region IExpressionResult Members

		public event EventHandler Changed;

		public string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return string.Empty;
		}

		public string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return string.Empty;
		}

		public string SourceCode {
			get { return string.Empty; }
		}

		public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			// no op
		}

		public void Clear() {
			// no op
		}

		public void Initialize(IExpressionResult result) {
			// no op
		}

		public IRuntimeValue GetRuntimeValue() {
			// Type is always empty, and the !IsEvaluated argument is always false here because
			// IsEvaluated returns true, so the runtime value differs between instances only in its
			// text.
			return new EvaluateExpressionResult(null, string.Empty, string.Empty, this.Type, this.Value, false, false, this.EvaluatedWithError, !this.IsEvaluated, this.EvaluationThrewException, this.IsOutOfScopeValue);
		}

		public IEnumerable<FormattedString> Format(IColorOptions options) {
			return Format(options, false);
		}
		public IEnumerable<FormattedString> Format(IColorOptions options, bool isConclusiveBoolean) {
			if (!IsEvaluated)
				return Enumerable.Empty<FormattedString>();

			// The formatter gets the wrapped value plus this instance's modified and side-effect
			// flags, so an instance built with isModified true is formatted as a changed value.
			IRuntimeValue runtimeValue = GetRuntimeValue();
			return CodeRush.DebugVisualizer.GetFormattedValue(runtimeValue, IsModified, isConclusiveBoolean, EvaluatedWithSideEffects, options.ExpressionValueFont, options.ExpressionValueValueTextColor);
		}
		public string Value {
			get { return _Value; }
		}

		public string Type {
			get { return string.Empty; }
		}

		public string ClrType {
			get { return string.Empty; }
		}

		public bool IsEvaluated {
			get { return true; }
		}

		public bool IsModified {
			get { return _IsModified; }
		}

		public bool EvaluationThrewException {
			get { return false; }
		}

		public bool EvaluatedWithError {
			get { return false; }
		}

		public bool EvaluatedWithSideEffects {
			get { return false; }
		}

		public bool IsNullValue {
			// The check is an exact, case-sensitive text comparison, so "Null" gives false, and a
			// null _Value also gives false. The two boolean checks below work the same way.
			get { return _Value == "null"; }
		}

		public bool IsBooleanTrueValue {
			get { return _Value == "true"; }
		}

		public bool IsBooleanFalseValue {
			get { return _Value == "false"; }
		}

		public bool IsMeaningfulValue {
			get { return true; }
		}

		public bool IsMeaningful(string value) {
			return true;
		}

		public bool IsOutOfScopeValue {
			get { return false; }
		}

		public bool EvaluationWaitingForSecondPhase {
			get { return false; }
		}

		public bool EvaluationDependsOnParent {
			get { return false; }
		}

		public bool ReferencesVariable {
			get { return false; }
		}
		#endregion
	}
}
