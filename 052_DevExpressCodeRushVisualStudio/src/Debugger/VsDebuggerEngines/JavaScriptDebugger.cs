/*
 * Describes the script debugger engine used for JavaScript through fixed answers. "null" is the
 * null value text, and type names pass through unchanged. It supports no exception or nested
 * exception variable, side-effect flag, anonymous method or await evaluation, or global qualifier.
 * Catching an exception unwinds the call stack, and strings use double quotes.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Debugger;
namespace DevExpress.CodeRush.VisualStudio.Debugger.VsDebuggerEngines {
	class JavaScriptDebugger : IDebuggerEngineInfo {
		public JavaScriptDebugger() { }
		public string Language { get { return "JavaScript"; } }
		
		public string DebuggerLanguage { get { return "Script"; } }
		public bool IsNullValue(string value) {
			// Exact, case-sensitive match, so "Null" or "undefined" is not treated as null.
			return value == "null";
		}
		public string TranslateToClrTypeName(string type) {
			return type;
		}
		public bool SupportsExceptionVariable { get { return false; } }
		public string ExceptionVariableName { get { return string.Empty; } }
		public bool SupportsNestedExceptionVariable { get { return false; } }
		public bool UnwindsCallStackOnCatch { get { return true; } }
		public bool SupportsSideEffectsEvaluationFlag { get { return false; } }
		public bool SupportsEvaluationOfAnonymousMethods { get { return false; } }
		public bool SupportsEvaluationOfAwaitExpressions { get { return false; } }
		public bool SupportsGlobalQualifier { get { return false; } }
		public char StringEnclosingCharacter { get { return '"'; } }
	}
}
