namespace DevExpress.CodeRush.Core {
	#region CodeIssueType Enumeration
	/// <summary>
	/// None is zero and is the value of an unset field.
	/// </summary>
	public enum CodeIssueType {
		None,
		Custom,
		Hint,
		Warning,
		DeadCode,
		Error,
		CodeSmell,
		DuplicateCode,
		// A warning about the code's logic, as the duplicate-code issue is raised.
		LogicalWarning = Warning,
		// The names the code issue providers (019) give their issues, each one of the kinds above.
		InvalidSyntax = Error,
		CompilerWarning = Warning,
		LikelyBug = Warning,
		Important = Warning,
		OptionalWarning = Warning,
		StaticAnalysisIssue = Warning,
		Suggestion = Hint,
		OptionalHint = Hint,
		CodeRedundancies = DeadCode,
		ComplexCode = CodeSmell
	}
	#endregion
}
