namespace DevExpress.CodeRush.Platform.Collections {
	/// <summary>
	/// How a RecentItemsHistory keeps its items: at most ItemsLimit of them (no limit when 0), an added item that
	/// equals a kept one replacing it (Deduplicate), and whether enumeration skips repeated items.
	/// </summary>
	public class RecentItemsHistoryOptions {
		public int ItemsLimit { get; set; }
		public bool Deduplicate { get; set; }
		public RecentItemsHistoryEnumerationMode EnumerationMode { get; set; }
	}
}
