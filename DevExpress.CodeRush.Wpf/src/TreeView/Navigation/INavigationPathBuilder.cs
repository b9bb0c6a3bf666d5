namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	/// <summary>Builds the text by which a tree list finds an item again (its navigation path).</summary>
	public interface INavigationPathBuilder {
	}
}
