namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// NotApplicable is 0, and the numbers rise from Private at 1 to Public at 5.
	/// </summary>
	public enum VisibilityType {
		NotApplicable = 0,
		Private = 1,
		Protected = 2,
		ProtectedInternal = 3,
		Internal = 4,
		Public = 5,
		// The name the code-issue worker (019) gives a change without visibility.
		None = NotApplicable
	}
}
