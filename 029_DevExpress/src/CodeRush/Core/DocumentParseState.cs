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
		WaitingForFullParse,
		/// <summary>The same as InSyncFromFullParse.</summary>
		FinalParse = InSyncFromFullParse,
		/// <summary>The same as InSyncFromIncrementalParse.</summary>
		BareParse = InSyncFromIncrementalParse
	}
	#endregion
}
