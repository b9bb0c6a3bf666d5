namespace DevExpress.CodeRush.Core {
	#region FeatureProduct Enumeration
	/// <summary>
	/// Unknown is last (3), so an unset field reads as ZenmeRix.
	/// </summary>
	public enum FeatureProduct { ZenmeRix, CodeRush, Refactor, Unknown }
	#endregion
}
