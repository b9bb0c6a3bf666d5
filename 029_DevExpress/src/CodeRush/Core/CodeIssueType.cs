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
		ComplexCode = CodeSmell,
		// The kinds the solution, project and file painters (019) colour by: Unknown (a file whose issues aren't
		// counted yet), HighlightedWarning and Success have sprite rows of their own; the others name kinds above
		// (Critical the worst, as GetWorst ranks errors; Information and Info a hint; NoIssue none).
		Unknown = DuplicateCode + 1,
		Information = Hint,
		HighlightedWarning = Unknown + 1,
		Success,
		NoIssue = None,
		Critical = Error,
		Info = Hint,
		// The custom analysis kind the document summary (019) names.
		CustomAnalysis = Custom,
		// The names the WPF file painters (019) give a file's kinds: without issues, not counted since it changed
		// (its issues out of date), and the kinds of their own that their sprite rows and colours show.
		Ok = None,
		OutOfDate = Unknown,
		Message = Success + 1,
		Remark,
		StyleWarning,
		Prohibited,
		Dependency,
		// The kinds the Code Issues window (019) gives the providers' default kinds: blocking (an error), regular (a
		// warning), and two of their own.
		Blocking = Error,
		Regular = Warning,
		HintInformation = Dependency + 1,
		ExtraCodeClue,
		// The names the code fix hint's issue rows (019) give the redundancy, custom and duplicate kinds.
		Redundancy = DeadCode,
		CustomIssue = Custom,
		Duplicate = DuplicateCode
	}
	#endregion
}
