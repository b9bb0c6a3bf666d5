namespace DevExpress.CodeRush.Platform.Collections {
	/// <summary>Whether enumerating a RecentItemsHistory gives every kept item or skips those equal to a newer one.</summary>
	public enum RecentItemsHistoryEnumerationMode {
		AllItems,
		SkipDuplicateItems
	}
}
