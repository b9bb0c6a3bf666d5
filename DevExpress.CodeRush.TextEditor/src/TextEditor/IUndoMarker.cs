namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A step of the undo history that changes no text, to tell where a change began.</summary>
	public interface IUndoMarker {
	}
}
