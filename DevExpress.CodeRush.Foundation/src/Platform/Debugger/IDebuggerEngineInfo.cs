namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// What the debugger's engine for a language writes and can do: its names for the language, its null value, its
	/// type names as CLR names, its exception variable and the evaluations it supports.
	/// </summary>
	public interface IDebuggerEngineInfo {
		/// <summary>The language's name in the editor ("C#", "Visual Basic").</summary>
		string Language { get; }
		/// <summary>The language's name in the debugger's frames ("C#", "Basic").</summary>
		string DebuggerLanguage { get; }
		bool IsNullValue(string value);
		string TranslateToClrTypeName(string type);
		bool SupportsExceptionVariable { get; }
		string ExceptionVariableName { get; }
		bool SupportsNestedExceptionVariable { get; }
		bool UnwindsCallStackOnCatch { get; }
		bool SupportsSideEffectsEvaluationFlag { get; }
		bool SupportsEvaluationOfAnonymousMethods { get; }
		bool SupportsEvaluationOfAwaitExpressions { get; }
		bool SupportsGlobalQualifier { get; }
		char StringEnclosingCharacter { get; }
	}
}
