namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	/// <summary>A request to navigate to a row (its node) through a navigation model, as its handlers see it.</summary>
	public interface INavigationCommandArgs {
		ISupportNavigation Node { get; }
		INavigationViewModel NavigationModel { get; }
	}
	public partial class NavigationCommandArgs : INavigationCommandArgs {
		/// <summary>The row navigated to; a derived request may find it otherwise (by its path) when none was given.</summary>
		public virtual ISupportNavigation Node => Target;
	}
}
