/*
 * Represents a named variable, evaluated as a debugger variable by its name. Its meaningfulness
 * checks also accept a value whose runtime type differs from the declared type, even when the base
 * check would reject it.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Diagnostics;

namespace CR_DebuggerVisualizer {
	[DebuggerDisplay("{_VariableName}")]
	class VariableResult : BaseLanguageElementResult {
		readonly string _VariableName;
		readonly string _DeclaredFullTypeName;
		public VariableResult(string variableName, string declaredFullTypeName, bool canAutomaticallyEvaluateWithDebugger)
			: base(variableName, canAutomaticallyEvaluateWithDebugger) {
			_VariableName = variableName;
			_DeclaredFullTypeName = declaredFullTypeName;
		}
		protected override IEvaluationResult EvaluateCode(IExpressionEvaluator evaluator, string code, EvaluationOptions options) {
			return evaluator.EvaluateVariable(code, options);
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _VariableName; 
		}

		public override bool ReferencesVariable { get { return true; } }
		/// <summary>
		/// No declared type means always meaningful. Example: declared Animal with runtime Type Dog
		/// and ClrType empty or not Animal gives true; if Type matches, or ClrType is non-empty and
		/// matches, the base check decides.
		/// </summary>
		public override bool IsMeaningfulValue {
			get {
				if(string.IsNullOrEmpty(_DeclaredFullTypeName))
					return true;
				if((Result != null) && (Result.Value != null) && Result.Value.Type != _DeclaredFullTypeName)
					if(string.IsNullOrEmpty(Result.Value.ClrType) || Result.Value.ClrType != _DeclaredFullTypeName)
						return true;
				return base.IsMeaningfulValue;
			}
		}
		/// <summary>
		/// Same type rule as IsMeaningfulValue, then the base check on the given value.
		/// </summary>
		public override bool IsMeaningful(string value) {
			if(string.IsNullOrEmpty(_DeclaredFullTypeName))
				return true;
			if((Result != null) && (Result.Value != null) && Result.Value.Type != _DeclaredFullTypeName)
				if(string.IsNullOrEmpty(Result.Value.ClrType) || Result.Value.ClrType != _DeclaredFullTypeName)
					return true;
			return base.IsMeaningful(value);
		}
	}
}
