namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists where a new member is placed, UsePicker meaning the user picks.
	/// </summary>
	public enum MemberPosition {
		TopOfType,
		BelowSource,
		UsePicker
	}
}
