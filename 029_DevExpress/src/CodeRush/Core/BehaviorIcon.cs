namespace DevExpress.CodeRush.Core {
	#region BehaviorIcon Enumeration
	/// <summary>
	/// None is zero and is the value of an unset field.
	/// </summary>
	public enum BehaviorIcon { None, Commit, Cancel, Custom, Trigger, NoIcon = None }
	#endregion
}
