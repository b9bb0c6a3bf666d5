/*
 * Represents a method name in the displayed code: the bare name is evaluated as an expression,
 * with staleness and change tracking taken from the base class.
 */
using DevExpress.CodeRush.Core;
using System.Diagnostics;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
	[DebuggerDisplay("{_MethodName}")]
	class MethodExpressionResult : BaseLanguageElementResult {
		readonly string _MethodName;
		public MethodExpressionResult(string methodName, bool canAutomaticallyEvaluateWithDebugger)
			: base(methodName, canAutomaticallyEvaluateWithDebugger) {
				_MethodName = methodName;
		}
		public override string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache) {
			return _MethodName;
		}
	}
}
