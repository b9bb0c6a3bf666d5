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
		LogicalWarning = Warning
	}
	#endregion
}
