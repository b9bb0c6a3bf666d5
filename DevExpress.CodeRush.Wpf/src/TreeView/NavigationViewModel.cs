using System;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	/// <summary>Splits a row's path into the display names of the rows from the root down, at its delimiters.</summary>
	public class NavigationPathBuilder : INavigationPathBuilder {
		public virtual string[] Delimiters { get { return new[] { "\\" }; } }
		public string[] Split(string path) {
			return (path ?? string.Empty).Split(Delimiters, StringSplitOptions.None);
		}
	}
	public partial class NavigationCommandArgs {
		public NavigationCommandArgs(ISupportNavigation target, INavigationViewModel navigationModel, bool activate) {
			Target = target;
			NavigationModel = navigationModel;
			Activate = activate;
		}
		public ISupportNavigation Target { get; }
		public INavigationViewModel NavigationModel { get; }
		public bool Activate { get; }
	}
	/// <summary>Navigates a tree list to a row named by its path: Navigate takes <see cref="NavigationCommandArgs"/>.</summary>
	public partial interface INavigationViewModel {
		ICommand Navigate { get; }
	}
	/// <summary>
	/// Finds the row of a path in the provider's tree, by display name from the roots down, expanding each row on the
	/// way, and makes it the selected row; a path that leads nowhere selects nothing.
	/// </summary>
	public partial class NavigationViewModel : INavigationViewModel {
		readonly IScopeProvider<ITreeListRow> provider;
		ICommand navigate;

		public NavigationViewModel(IScopeProvider<ITreeListRow> provider) {
			this.provider = provider;
		}
		protected virtual INavigationPathBuilder CreateNavigationPathBuilder() {
			return new NavigationPathBuilder();
		}
		public ICommand Navigate => navigate ?? (navigate = new Command(this));

		public ITreeListRow NavigateTo(ISupportNavigation target) {
			if (target == null || provider == null)
				return null;
			INavigationPathBuilder builder = CreateNavigationPathBuilder();
			string path = target.NavigationPath(builder);
			// A builder of another kind gives a path of one name.
			string[] names = (builder as NavigationPathBuilder)?.Split(path) ?? new[] { path };
			ITreeListRow row = null;
			var rows = provider.RootRows;
			foreach (string name in names) {
				row = rows?.FirstOrDefault(r => r.DisplayName == name);
				if (row == null)
					return null;
				provider.Expand(row);
				rows = provider.GetChildren(row);
			}
			if (row != null)
				provider.SelectedRow = row;
			return row;
		}

		class Command : ICommand {
			readonly NavigationViewModel owner;
			public Command(NavigationViewModel owner) { this.owner = owner; }
			public event EventHandler CanExecuteChanged { add { } remove { } }
			public bool CanExecute(object parameter) => parameter is NavigationCommandArgs;
			public void Execute(object parameter) => owner.Execute(parameter as NavigationCommandArgs);
		}
	}
}
