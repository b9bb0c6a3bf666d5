/*
 * Reads one named property of a WPF binding's debug pipeline through the debugger's expression
 * evaluator and stores what comes back as this result. An optional error result decides whether
 * the pipeline is read at all. While that error result holds a non-null value, evaluation is
 * skipped. The value, type and null or boolean checks then report empty or false, and the result
 * counts as evaluated and as having thrown.
 */
using System;

using DevExpress.CodeRush.Core;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
	internal class XamlBindingPipelineExpressionResult : BaseResult {
		IExpressionResult _ErrorResult;
		string _PipelinePropertyName;

		public XamlBindingPipelineExpressionResult(string pipelinePropertyName) : this(pipelinePropertyName, null) { }
		public XamlBindingPipelineExpressionResult(string pipelinePropertyName, IExpressionResult bindingErrorResult) : base(string.Empty) {
			_PipelinePropertyName = pipelinePropertyName;
			_ErrorResult = bindingErrorResult;
		}

		public override void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options) {
			if (evaluator == null)
				return;

			if (HasBindingError)
				return;

			// For a property name X the evaluated text is
			// ((System.Windows.Data.Debugging.BindingDebugState)BindingState).Pipeline.X, so the
			// name must be a member of the pipeline object.
			string code = "((System.Windows.Data.Debugging.BindingDebugState)BindingState).Pipeline." + _PipelinePropertyName;
			// Side effects are allowed only on a manual refresh. The flag is added to the local
			// copy of options, so the caller's value does not change.
			if (reason == EvaluateExpressionReason.ManualRefresh)
				options |= EvaluationOptions.AllowSideEffects;
			this.Result = evaluator.EvaluateExpression(code, _PipelinePropertyName, options);
		}

		public override void Clear() {
			if (_ErrorResult != null)
				_ErrorResult.Clear();
			// Clears the error result first, so both results are reset together.
			base.Clear();
		}

		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return string.Empty;
		}

		public override string Value {
			get {
				if (HasBindingError)
					return string.Empty;
				return base.Value;
			}
		}

		public override string Type {
			get {
				if (HasBindingError)
					return string.Empty;
				return base.Type;
			}
		}

		public override bool IsEvaluated {
			get {
				// When an error is present, this reports evaluated even though Evaluate returned
				// before calling the evaluator.
				return HasBindingError || base.IsEvaluated;
			}
		}

		public override bool EvaluationThrewException {
			get {
				return HasBindingError || base.EvaluationThrewException;
			}
		}

		public override bool IsNullValue {
			get {
				return !HasBindingError && base.IsNullValue;
			}
		}

		public override bool IsBooleanTrueValue {
			get {
				return !HasBindingError && base.IsBooleanTrueValue;
			}
		}

		public override bool IsBooleanFalseValue {
			get {
				return !HasBindingError && base.IsBooleanFalseValue;
			}
		}

		private bool HasBindingError {
			// An error result whose value is "null" counts as no error, and the pipeline property
			// is then evaluated normally.
			get { return _ErrorResult != null && !_ErrorResult.IsNullValue; }
		}
	}
}
