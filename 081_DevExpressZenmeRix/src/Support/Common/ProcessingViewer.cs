namespace DevExpress.CodeRush.Common.Processing {
	/// <summary>
	/// Shows the progress of a long run over many items and tells whether the user aborted it. A
	/// total count of -1 means the count is not known.
	/// </summary>
	public interface IProcessingViewer {
		void ProcessingStarted(int totalCount);
		void ItemProcessed(object item, int totalCount, int itemsRemaining);
		void ProcessingFinished();
		bool ProcessingAborted { get; }
	}
}
