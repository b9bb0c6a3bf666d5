namespace DevExpress.CodeRush.Core {
	#region CalculateOption Enumeration
	/// <summary>
	/// AfterParse is zero and is the value of an unset field. The code metric providers'
	/// ways of adding up values follow.
	/// </summary>
	public enum CalculateOption {
		AfterParse, UserInvoked,
		AddUpValuesAscending,
		AddUpValuesDescending,
		KeepTheHighestOnly,
		KeepTheHighestOnlyAscending,
		KeepTheHighestOnlyDescending,
		/// <summary>The metrics window's modes: Auto refreshes after each parse, Manual (UserInvoke) on the user's refresh.</summary>
		Auto = AfterParse,
		Manual = UserInvoked,
		UserInvoke = UserInvoked
	}
	#endregion
}
