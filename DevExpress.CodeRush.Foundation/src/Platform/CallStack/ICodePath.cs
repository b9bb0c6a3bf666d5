namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>A call that a step into can enter from the current statement, by its place among them.</summary>
	public interface ICodePath {
		string Name { get; }
		int Index { get; }
	}
}
