namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	/// <summary>An item a tree list can navigate to, by its navigation path.</summary>
	public interface ISupportNavigation {
		string NavigationPath(INavigationPathBuilder builder);
	}
}
