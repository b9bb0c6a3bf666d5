namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// NewUser comes first, so it is the default level.
	/// </summary>
	public enum UserLevel {
		NewUser,
		Advanced,
		Expert
	}// enum UserLevel
}// namespace DevExpress.CodeRush.Core
