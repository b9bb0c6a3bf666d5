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
		// The kinds the solution, project and file painters (019) colour by: Unknown (a file whose issues aren't
		// counted yet, or out of date since it changed), HighlightedWarning and Success have sprite rows of their own.
		Unknown,
		HighlightedWarning,
		Success,
		// The kinds of their own that the WPF file painters' (019) sprite rows and colours show.
		Message,
		Remark,
		StyleWarning,
		Prohibited,
		Dependency,
		// Two kinds of their own in the Code Issues window (019).
		HintInformation,
		ExtraCodeClue
	}
	#endregion
}
