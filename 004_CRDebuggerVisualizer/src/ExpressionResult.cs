/*
 * Four result kinds for parts of an expression, all using the shared evaluate and staleness flow
 * of the base class. ExpressionResult evaluates a general expression, and VariableReferenceResult
 * evaluates its code as a variable. PrimitiveLiteralResult uses its own source text as both the
 * code and the value. ElementReferenceResult can read a member straight from its already evaluated
 * qualifier instead of asking the debugger again. Except for the literal, each kind gets its code
 * from ExpressionInfo and, after a clean evaluation, turns the runtime value back into code with
 * the debugger's code generator.
 */
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Diagnostics;

namespace CR_DebuggerVisualizer {
	[DebuggerDisplay("{_ExpressionInfo.SourceCode}")]
	class ExpressionResult : BaseLanguageElementResult {
		readonly ExpressionInfo _ExpressionInfo;
		public ExpressionResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
			: base(expressionInfo.SourceCode, canAutomaticallyEvaluateWithDebugger) {
			_ExpressionInfo = expressionInfo;
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _ExpressionInfo.GetCodeToEvaluate(vsDebugger, cache);
		}
		public override string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			// Only a clean evaluation is turned into code, and the generator's text is used unless
			// it is empty, else the code to evaluate is returned; a missing code generator yields
			// null, not that fallback.
			if(IsEvaluated && !EvaluationThrewException && !EvaluatedWithError) {
				ICodeGenerator generator = vsDebugger.CodeGenerator;
				if(generator == null)
					return null;
				string value = generator.GenerateValue(Result.Value, cache);
				if(!string.IsNullOrEmpty(value))
					return value;
			}
			return GetCodeToEvaluate(vsDebugger, cache);
		}
	}

	[DebuggerDisplay("{SourceCode}")]
	class VariableReferenceResult : BaseLanguageElementResult {
		readonly ExpressionInfo _ExpressionInfo;
		public VariableReferenceResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
			: base(expressionInfo.SourceCode, canAutomaticallyEvaluateWithDebugger) {
			_ExpressionInfo = expressionInfo;
		}
		/// <summary>
		/// Goes through EvaluateVariable instead of the expression path.
		/// </summary>
		protected override IEvaluationResult EvaluateCode(IExpressionEvaluator evaluator, string code, EvaluationOptions options) {
			return evaluator.EvaluateVariable(code, options);
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _ExpressionInfo.GetCodeToEvaluate(vsDebugger, cache);
		}
		public override string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			if(IsEvaluated && !EvaluationThrewException && !EvaluatedWithError) {
				ICodeGenerator generator = vsDebugger.CodeGenerator;
				if(generator == null)
					return null;
				string value = generator.GenerateValue(Result.Value, cache);
				if(!string.IsNullOrEmpty(value))
					return value;
			}
			return GetCodeToEvaluate(vsDebugger, cache);
		}
		public override bool ReferencesVariable { get { return true; } }
	}
	[DebuggerDisplay("{SourceCode}")]
	class PrimitiveLiteralResult : BaseLanguageElementResult {
		public PrimitiveLiteralResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
			: base(expressionInfo.SourceCode, canAutomaticallyEvaluateWithDebugger) {
		}
		/// <summary>
		/// A literal's value is its own text, so no ExpressionInfo is kept.
		/// </summary>
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return SourceCode;
		}
		public override string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return SourceCode;
		}
	}
	[DebuggerDisplay("{_ExpressionInfo.SourceCode}")]
	class ElementReferenceResult : BaseLanguageElementResult {
		readonly ExpressionInfo _ExpressionInfo;
		public ElementReferenceResult(ExpressionInfo expressionInfo, bool canAutomaticallyEvaluateWithDebugger)
			: base(expressionInfo.SourceCode, canAutomaticallyEvaluateWithDebugger) {
			_ExpressionInfo = expressionInfo;
		}
		protected override IEvaluationResult EvaluateCode(IExpressionEvaluator evaluator, string code, EvaluationOptions options) {
			// When the qualifier already holds a runtime value, the child named by
			// _ExpressionInfo.Name is read from it directly; a null or unevaluated qualifier, a
			// null qualifier value or a missing child falls back to evaluating the code.
			if(_ExpressionInfo.ShouldUseChildValue) {
				IExpressionResult qualifier = _ExpressionInfo.Qualifier;
				if(qualifier != null && qualifier.IsEvaluated) {
					IRuntimeValue qualifierValue = qualifier.GetRuntimeValue();
					if(qualifierValue != null) {
						IRuntimeValue value = qualifierValue.GetChildValue(_ExpressionInfo.Name);
						if(value != null) {
							// A child value that is already an evaluation result is used as is;
							// otherwise it is wrapped in FakeEvaluationResult so it can be stored
							// as Result.
							IEvaluationResult rs = value as IEvaluationResult;
							if(rs != null)
								return rs;
							return new FakeEvaluationResult(value);
						}
					}
				}
			}
			return base.EvaluateCode(evaluator, code, options);
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _ExpressionInfo.GetCodeToEvaluate(vsDebugger, cache);
		}
		public override string GetValueAsCode(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			if(IsEvaluated && !EvaluationThrewException && !EvaluatedWithError) {
				ICodeGenerator generator = vsDebugger.CodeGenerator;
				if(generator == null)
					return null;
				string value = generator.GenerateValue(Result.Value, cache);
				if(!string.IsNullOrEmpty(value))
					return value;
			}
			return GetCodeToEvaluate(vsDebugger, cache);
		}
	}
}
