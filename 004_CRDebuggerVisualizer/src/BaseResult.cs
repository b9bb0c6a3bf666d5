/*
 * Holds the shared state of one displayed debugger value: the source text it came from and the
 * latest evaluation result. Every display query is answered from that result. Subclasses supply
 * the code text and the Evaluate logic, and EvaluateCode by default evaluates that text as an
 * expression labelled with the source code. Format turns the runtime value into colored text
 * through the CodeRush debug visualizer, and Changed lets listeners redraw. A result that had side
 * effects is stored but counts as not evaluated, so Value, Type and the null and boolean checks
 * return empty or false for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
	abstract class BaseResult : IExpressionResult {
		string _SourceCode;

		protected BaseResult(string sourceCode) {
			_SourceCode = sourceCode;
		}
		/// <summary>
		/// Null before the first evaluation and after Clear; every query below checks it for null
		/// first.
		/// </summary>
		protected IEvaluationResult Result { get; set; }
		public abstract string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache);
		public abstract void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason, EvaluationOptions options);
		protected virtual IEvaluationResult EvaluateCode(IExpressionEvaluator evaluator, string code, EvaluationOptions options) {
			return evaluator.EvaluateExpression(code, _SourceCode, options);
		}
		/// <summary>
		/// Copies another result's evaluation so a new instance can show the previous value at
		/// once; input that is not a BaseResult is ignored.
		/// </summary>
		public virtual void Initialize(IExpressionResult result) {
			BaseResult resultCandidate = result as BaseResult;
			if(resultCandidate == null)
				return;
			Result = resultCandidate.Result;
		}
		public IRuntimeValue GetRuntimeValue() {
			if(Result == null)
				return null;
			return Result.Value;
		}
		public event EventHandler Changed;
		protected virtual void OnChanged(EventArgs ea) {
			if(Changed != null)
				Changed(this, ea);
		}
		public IEnumerable<FormattedString> Format(IColorOptions options) {
			return Format(options, false);
		}
		/// <summary>
		/// Returns nothing when not evaluated; IsModified and EvaluatedWithSideEffects are passed
		/// on so the visualizer can mark changed or side-effecting values.
		/// </summary>
		public virtual IEnumerable<FormattedString> Format(IColorOptions options, bool isConclusiveBoolean) {
			if(!IsEvaluated)
				return Enumerable.Empty<FormattedString>();
			IRuntimeValue value = GetRuntimeValue();
			return CodeRush.DebugVisualizer.GetFormattedValue(value, IsModified, isConclusiveBoolean, EvaluatedWithSideEffects, options.ExpressionValueFont, options.ExpressionValueValueTextColor);
		}
		public virtual void Clear() {
			Result = null;
		}
		/// <summary>
		/// By default a value is represented by the code that produces it.
		/// </summary>
		public virtual string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return GetCodeToEvaluate(vsDebugger, cache);
		}

		public virtual string SourceCode {
			get { return _SourceCode; }
		}
		public virtual string Value {
			get {
				if(!IsEvaluated)
					return string.Empty;
				return Result.Value.Value;
			}
		}
		public virtual string Type {
			get {
				if(!IsEvaluated)
					return string.Empty;
				return Result.Value.Type;
			}
		}
		public virtual string ClrType {
			get {
				if(!IsEvaluated)
					return string.Empty;
				return Result.Value.ClrType;
			}
		}
		/// <summary>
		/// A side-effecting result counts as not evaluated, which also blanks Value, Type and
		/// ClrType.
		/// </summary>
		public virtual bool IsEvaluated {
			get { return Result != null && !Result.HasSideEffects; }
		}
		public virtual bool IsModified {
			get { return false; }
		}
		public virtual bool EvaluationThrewException {
			get { return Result != null && Result.EvaluationThrewException; }
		}
		public virtual bool EvaluatedWithError {
			get { return Result != null && Result.IsError; }
		}
		public virtual bool EvaluatedWithSideEffects {
			get { return Result != null && Result.HasSideEffects; }
		}
		public virtual bool IsNullValue {
			get { return Result != null && !Result.HasSideEffects && Result.HasValue && Result.Value.IsNull; }
		}
		public virtual bool IsBooleanTrueValue {
			get { return Result != null && !Result.HasSideEffects && Result.HasValue && Result.Value.IsBooleanTrue; }
		}
		public virtual bool IsBooleanFalseValue {
			get { return Result != null && !Result.HasSideEffects && Result.HasValue && Result.Value.IsBooleanFalse; }
		}
		/// <summary>
		/// Unlike the null and boolean checks, this one does not exclude side-effecting results.
		/// </summary>
		public virtual bool IsMeaningfulValue {
			get { return Result != null && Result.HasValue && Result.Value.IsMeaningful; }
		}
		public virtual bool IsMeaningful(string value) {
			return Result != null && Result.HasValue && Result.Value.IsMeaningful(value);
		}
		/// <summary>
		/// Default capability flags, overridden by the subclasses they apply to.
		/// </summary>
		public virtual bool EvaluationWaitingForSecondPhase { get { return false; } }
		public virtual bool EvaluationDependsOnParent { get { return false; } }
		public virtual bool ReferencesVariable { get { return false; } }
	}
}
