namespace DevExpress.CodeRush.Wpf.TreeView.DataModel {
	/// <summary>A row of a tree list, shown by its display name.</summary>
	public interface ITreeListRow {
		string DisplayName { get; }
	}
}
