namespace DevExpress.CodeRush.Core {
	#region AchievementChangedEventHandler Event Arguments
	/// <summary>
	/// ProgressAchievement.Step raises this through EventNexus after every counted step.
	/// </summary>
	public delegate void AchievementChangedEventHandler(AchievementChangedEventArgs ea);
	#endregion
}
