namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A tracking point that edits the text at its position.</summary>
	public interface IEditPoint : ITrackingPoint {
		void Insert(string text);
		void DeleteRight(int count);
	}
}
