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
		NoParse,
		/// <summary>The same as InSyncFromFullParse.</summary>
		FinalParse = InSyncFromFullParse,
		/// <summary>The same as InSyncFromIncrementalParse.</summary>
		BareParse = InSyncFromIncrementalParse,
		/// <summary>The same as WaitingForFullParse: the document waits for its first (full) parse.</summary>
		NotParsed = WaitingForFullParse,
		/// <summary>The same as InSyncFromIncrementalParse.</summary>
		Parsed = InSyncFromIncrementalParse,
		/// <summary>The same as OutOfSyncDueToUncommittedTextChanges: the text changed on a line not yet committed.</summary>
		ChangedCommittedPoorly = OutOfSyncDueToUncommittedTextChanges,
		/// <summary>The same as OutOfSyncDueToCommittedChanges: changed lines have been committed.</summary>
		ChangedCommittedInstantly = OutOfSyncDueToCommittedChanges
	}
	#endregion
}
