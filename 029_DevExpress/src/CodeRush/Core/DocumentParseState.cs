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
		/// <summary>Being parsed now.</summary>
		Parsing,
		/// <summary>Never parsed (a document with no parser for its language).</summary>
		NoParse
	}
	#endregion
}
