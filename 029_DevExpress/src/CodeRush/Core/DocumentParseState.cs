namespace DevExpress.CodeRush.Core {
	#region DocumentParseState Enumeration
	/// <summary>
	/// InSyncFromFullParse is zero and is the value of an unset field.
	/// </summary>
	public enum DocumentParseState {
		InSyncFromFullParse,
		InSyncFromIncrementalParse,
		OutOfSyncDueToUncommittedTextChanges,
		OutOfSyncDueToCommittedChanges,
		WaitingForFullParse
	}
	#endregion
}
