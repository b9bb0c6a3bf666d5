namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// NewUser comes first, so it is the default level.
	/// </summary>
	public enum UserLevel {
		NewUser,
		Advanced,
		Expert,
		// The name 140's options page gives the first level.
		Beginner = NewUser,
		// The name 007's options page gives it.
		NewUsers = NewUser
	}// enum UserLevel
}// namespace DevExpress.CodeRush.Core
