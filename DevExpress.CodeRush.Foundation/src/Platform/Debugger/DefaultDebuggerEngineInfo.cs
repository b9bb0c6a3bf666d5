namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>
	/// The engine info of a language no known engine describes: no null value, type names kept as given, no exception
	/// variable and none of the special evaluations.
	/// </summary>
	public class DefaultDebuggerEngineInfo : IDebuggerEngineInfo {
		public static readonly IDebuggerEngineInfo Instance = new DefaultDebuggerEngineInfo();
		DefaultDebuggerEngineInfo() { }
		public string Language => string.Empty;
		public string DebuggerLanguage => string.Empty;
		public bool IsNullValue(string value) => false;
		public string TranslateToClrTypeName(string type) => type;
		public bool SupportsExceptionVariable => false;
		public string ExceptionVariableName => string.Empty;
		public bool SupportsNestedExceptionVariable => false;
		public bool UnwindsCallStackOnCatch => false;
		public bool SupportsSideEffectsEvaluationFlag => false;
		public bool SupportsEvaluationOfAnonymousMethods => false;
		public bool SupportsEvaluationOfAwaitExpressions => false;
		public bool SupportsGlobalQualifier => false;
		public char StringEnclosingCharacter => '"';
	}
}
