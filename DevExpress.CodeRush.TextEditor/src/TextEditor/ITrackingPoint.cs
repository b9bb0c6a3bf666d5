namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A position that moves with the edits of its buffer.</summary>
	public interface ITrackingPoint {
		int Position { get; }
	}
}
