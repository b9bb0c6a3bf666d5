namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The project a document belongs to.</summary>
	public interface IProject {
		string Name { get; }
	}
}
