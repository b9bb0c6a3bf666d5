using System;

namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	public partial interface INavigationViewModel {
		event EventHandler<INavigationCommandArgs> BeforeNavigationRequested;
		event EventHandler<INavigationCommandArgs> NavigationRequested;
		/// <summary>Asks the model to navigate to a row: its handlers are told, then the request is run.</summary>
		void RequestNavigation(ISupportNavigation item);
	}
	/// <summary>
	/// Navigation requested by a list (a row selected where the list doesn't navigate within itself): the request is
	/// made (CreateArgs), its handlers are told (BeforeNavigationRequested, then NavigationRequested) and it is run.
	/// </summary>
	public partial class NavigationViewModel {
		public event EventHandler<INavigationCommandArgs> BeforeNavigationRequested;
		public event EventHandler<INavigationCommandArgs> NavigationRequested;

		protected virtual INavigationCommandArgs CreateArgs(ISupportNavigation item) {
			return new NavigationCommandArgs(item, this, true);
		}
		public void RequestNavigation(ISupportNavigation item) {
			INavigationCommandArgs args = CreateArgs(item);
			BeforeNavigationRequested?.Invoke(this, args);
			NavigationRequested?.Invoke(this, args);
			Navigate.TryExecute(args);
		}
	}
}
