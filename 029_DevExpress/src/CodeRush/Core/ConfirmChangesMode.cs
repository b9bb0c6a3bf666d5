namespace DevExpress.CodeRush.Core {
	#region ConfirmChangesMode Enumeration
	/// <summary>
	/// Default is 2; an unset field reads as Silent, not Default.
	/// </summary>
	public enum ConfirmChangesMode { Silent, Prompt, Default }
	#endregion
}
