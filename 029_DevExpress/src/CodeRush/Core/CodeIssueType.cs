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
		DuplicateCode
	}
	#endregion
}
