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
		NewUsers = NewUser,
		// The names 103's options pages give the first two levels.
		Normal = NewUser,
		PowerUser = Advanced,
		// The name 019's flow break page gives it.
		Power = Advanced,
		// The name 015's doc comment painter page gives the first level.
		Novice = NewUser
	}// enum UserLevel
}// namespace DevExpress.CodeRush.Core
