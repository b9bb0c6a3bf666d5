namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	/// <summary>An item a tree list can navigate to.</summary>
	public interface ISupportNavigation {
	}
}
