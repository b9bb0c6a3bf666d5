namespace DevExpress.CodeRush.Core{
	/// <summary>
	/// Standard is 0, which is the default value of this enum.
	/// </summary>
	public enum MarkerStyle{
		Standard,
		Transient,
		System,
		SystemHidden,
		Bookmark
	}
}
