/*
 * Describes the Visual Basic debugger engine through fixed answers. "Nothing" is the null value
 * text, and the exception variable is named "$exception". It supports the side-effect flag,
 * anonymous method evaluation and the global qualifier, but not a nested exception variable or
 * await evaluation. Catching does not unwind the call stack.
 */
using DevExpress.CodeRush.Platform.Debugger;
using System;

namespace DevExpress.CodeRush.VisualStudio.Debugger.VsDebuggerEngines {
	class VBDebugger : IDebuggerEngineInfo {
		public VBDebugger() { }
		public string Language { get { return "Visual Basic"; } }
		
		public string DebuggerLanguage { get { return "Basic"; } }
		public bool IsNullValue(string value) {
			// Exact, case-sensitive match, so "nothing" is not treated as null.
			return value == "Nothing";
		}
		public string TranslateToClrTypeName(string type) {
			// Maps VB keyword type names to CLR full names by exact, case-sensitive match, for
			// example "Integer" gives "System.Int32". Anything else, such as "Integer()" or
			// "integer", is returned unchanged.
			switch (type) {
				case "Boolean":
					return "System.Boolean";
				case "Short":
					return "System.Int16";
				case "UShort":
					return "System.UInt16";
				case "Integer":
					return "System.Int32";
				case "UInteger":
					return "System.UInt32";
				case "Long":
					return "System.Int64";
				case "ULong":
					return "System.UInt64";
				case "Byte":
					return "System.Byte";
				case "SByte":
					return "System.SByte";
				case "Single":
					return "System.Single";
				case "Double":
					return "System.Double";
				case "Decimal":
					return "System.Decimal";
				case "String":
					return "System.String";
				case "Char":
					return "System.Char";
				case "Date":
					return "System.DateTime";
				case "Object":
					return "System.Object";
				default:
					return type;
			}
		}
		public bool SupportsExceptionVariable { get { return true; } }
		public string ExceptionVariableName { get { return "$exception"; } }
		public bool SupportsNestedExceptionVariable { get { return false; } }
		public bool UnwindsCallStackOnCatch { get { return false; } }
		public bool SupportsSideEffectsEvaluationFlag { get { return true; } }
		public bool SupportsEvaluationOfAnonymousMethods { get { return true; } }
		public bool SupportsEvaluationOfAwaitExpressions { get { return false; } }
		public bool SupportsGlobalQualifier { get { return true; } }
		public char StringEnclosingCharacter { get { return '"'; } }
	}
}
