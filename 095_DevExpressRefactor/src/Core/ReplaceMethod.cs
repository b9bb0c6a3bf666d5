namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Lists the ways a method can be replaced, None meaning no replacement.
	/// </summary>
	public enum ReplaceMethod {
		None,
		Automatic,
		Manual
	}
}
