namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The selection of a view, in buffer positions.</summary>
	public interface ITextSelection {
		bool IsEmpty { get; }
		int StartPosition { get; }
		int EndPosition { get; }
		TextSelectionMode Mode { get; }
		void Select(int anchorPointPosition, int activePointPosition);
		void Clear();
		ITextSavedSelection Save();
	}
}
