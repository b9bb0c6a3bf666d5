namespace DevExpress.CodeRush.TextEditor {
	/// <summary>
	/// An open group of undo steps: the edits made while it is open undo as one step once Close
	/// commits it.
	/// </summary>
	public interface IParentUndoUnit : IUndoUnit {
		void Close();
	}
}
