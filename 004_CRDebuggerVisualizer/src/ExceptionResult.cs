/*
 * Represents an exception in the displayed code, evaluated as a debugger variable rather than as
 * an expression. The debugger's own exception variable name is used when given, otherwise the
 * exception name is evaluated. Its value always counts as meaningful and as referencing a
 * variable.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer {
	[DebuggerDisplay("{DebuggerDisplay}")]
	class ExceptionResult : BaseLanguageElementResult {
		readonly string _ExceptionName;
		readonly string _DebuggerExceptionVariableName;
		readonly string _DeclaredFullExceptionName;
		public ExceptionResult(string exceptionName, string declaredFullExceptionName, string debuggerExceptionVariableName, bool canAutomaticallyEvaluateWithDebugger) 
			: base(exceptionName, canAutomaticallyEvaluateWithDebugger) {
				_ExceptionName = exceptionName;
			_DebuggerExceptionVariableName = debuggerExceptionVariableName;
			_DeclaredFullExceptionName = declaredFullExceptionName;
		}
		protected override IEvaluationResult EvaluateCode(IExpressionEvaluator evaluator, string code, EvaluationOptions options) {
			return evaluator.EvaluateVariable(code, options);
		}
		/// <summary>
		/// A null or empty debugger variable name falls back to the exception name.
		/// </summary>
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			if(!string.IsNullOrEmpty(_DebuggerExceptionVariableName))
				return _DebuggerExceptionVariableName;
			return _ExceptionName;
		}

		public override bool ReferencesVariable { get { return true; } }
		public override bool IsMeaningfulValue { get { return true; } }
		public override bool IsMeaningful(string value) { return true; }
		/// <summary>
		/// Label for the debugger display: the exception name, then the declared full name, then
		/// the debugger variable name, then a fixed placeholder.
		/// </summary>
		string DebuggerDisplay {
			get {
				if(!string.IsNullOrEmpty(_ExceptionName))
					return _ExceptionName;
				if(!string.IsNullOrEmpty(_DeclaredFullExceptionName))
					return _DeclaredFullExceptionName;
				return _DebuggerExceptionVariableName ?? ">Unnamed Exception<";
			}
		}
	}
}
