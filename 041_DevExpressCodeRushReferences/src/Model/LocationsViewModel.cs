using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;
using DevExpress.Mvvm;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Wpf.Filtering;

namespace DevExpress.CodeRush.Foundation.References.ViewModels {
	/// <summary>
	/// The places of a session as a tree: under a group row per project, folder, file, namespace, class and member,
	/// for each scope the filter shows (all of them without a filter), in the order found; the filtering model
	/// keeps the rows whose line holds the filter's pattern. Each rebuild raises Filtered.
	/// </summary>
	public class LocationsViewModel : ViewModelBase, ILocationsViewModel, ITreeListViewModel, IScopeProvider<ITreeListRow> {
		List<ILocationInfo> locations = new List<ILocationInfo>();
		ScopeFilter scopeFilter;
		object selectedRow;
		INavigationViewModel navigationModel;

		public LocationsViewModel(ScopeFilter scopeFilter) {
			this.scopeFilter = scopeFilter;
			FilteringModel = new LocationsFilteringModel(this);
		}
		protected virtual INavigationViewModel CreateNavigationModel() {
			return new NavigationViewModel(this);
		}
		public event EventHandler Filtered;
		public event EventHandler SelectedRowChanged;

		public IEnumerable<ILocationInfo> Locations => locations;
		public LocationsFilteringModel FilteringModel { get; }
		public INavigationViewModel NavigationModel => navigationModel ?? (navigationModel = CreateNavigationModel());
		/// <summary>The rows the tree shows (those the filter leaves).</summary>
		public IEnumerable<ITreeListRow> RootRows => FilteringModel.Symbols.OfType<ITreeListRow>();
		public ScopeFilter ScopeFilter {
			get { return scopeFilter; }
			set {
				scopeFilter = value;
				FilteringModel.ScopeFilter = value;
				Rebuild();
			}
		}
		public object SelectedRow {
			get { return selectedRow; }
			set {
				if (Equals(selectedRow, value))
					return;
				selectedRow = value;
				RaisePropertyChanged(nameof(SelectedRow));
				SelectedRowChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		ITreeListRow IScopeProvider<ITreeListRow>.SelectedRow {
			get { return selectedRow as ITreeListRow; }
			set { SelectedRow = value; }
		}
		IEnumerable<ITreeListRow> IScopeProvider<ITreeListRow>.GetChildren(ITreeListRow row) {
			return (row as TreeViewItemViewModel)?.Children.OfType<ITreeListRow>() ?? Enumerable.Empty<ITreeListRow>();
		}
		void IScopeProvider<ITreeListRow>.Expand(ITreeListRow row) {
			var item = row as TreeViewItemViewModel;
			if (item != null)
				item.IsExpanded = true;
		}

		public void Refresh(IEnumerable<ILocationInfo> locations) {
			this.locations = (locations ?? Enumerable.Empty<ILocationInfo>()).Where(l => l != null).ToList();
			SelectedRow = null;
			Rebuild();
		}
		internal void Rebuild() {
			FilteringModel.SetSymbols(BuildTree(locations.Where(FilteringModel.Matches)));
			Filtered?.Invoke(this, EventArgs.Empty);
		}
		IEnumerable<Func<ILocationInfo, string>> GetScopes() {
			ScopeFilter filter = scopeFilter;
			if (filter == null || filter.ShowProjectNodes) yield return l => l.ProjectName;
			if (filter == null || filter.ShowFolderNodes) yield return l => l.FolderPath;
			if (filter == null || filter.ShowFileNodes) yield return l => System.IO.Path.GetFileName(l.FilePath ?? string.Empty);
			if (filter == null || filter.ShowNamespaceNodes) yield return l => l.NamespaceName;
			if (filter == null || filter.ShowClassNodes) yield return l => l.TypeName;
			if (filter == null || filter.ShowMemberNodes) yield return l => l.MemberName;
		}
		List<TreeViewItemViewModel> BuildTree(IEnumerable<ILocationInfo> shown) {
			var roots = new List<TreeViewItemViewModel>();
			var scopes = GetScopes().ToList();
			foreach (ILocationInfo location in shown) {
				TreeViewItemViewModel parent = null;
				IList<TreeViewItemViewModel> level = roots;
				foreach (var scope in scopes) {
					string name = scope(location);
					// A place with no such scope (no folder, a type of no namespace) skips that level.
					if (string.IsNullOrEmpty(name))
						continue;
					TreeViewItemViewModel group = level.OfType<LocationParentViewModel>().FirstOrDefault(g => g.DisplayName == name);
					if (group == null) {
						group = new LocationParentViewModel(name);
						if (parent == null)
							roots.Add(group);
						else
							parent.AddChild(group);
					}
					parent = group;
					level = group.Children;
				}
				var row = new LocationViewModel(location);
				if (parent == null)
					roots.Add(row);
				else
					parent.AddChild(row);
			}
			return roots;
		}
		public void ExpandAll() {
			foreach (TreeViewItemViewModel row in FilteringModel.Symbols)
				row.ExpandAll();
		}
		/// <summary>Shows the selected row: its groups are expanded.</summary>
		public void NavigateToActive() {
			for (var row = (selectedRow as TreeViewItemViewModel)?.Parent; row != null; row = row.Parent)
				row.IsExpanded = true;
		}
		public void ExpandAndNavigateToActive() {
			ExpandAll();
			NavigateToActive();
		}
	}
}

namespace DevExpress.CodeRush.Wpf.Filtering {
	/// <summary>The pattern and scope filter of a session's tree, and the rows they leave.</summary>
	public class LocationsFilteringModel : ViewModelBase {
		readonly LocationsViewModel owner;
		string pattern;

		public LocationsFilteringModel(LocationsViewModel owner) {
			this.owner = owner;
			ScopeFilter = owner.ScopeFilter;
		}
		public ObservableCollection<TreeViewItemViewModel> Symbols { get; } = new ObservableCollection<TreeViewItemViewModel>();
		public ScopeFilter ScopeFilter { get; internal set; }
		/// <summary>The text a listed line must hold (ignoring case); empty keeps every place.</summary>
		public string Pattern {
			get { return pattern; }
			set {
				if (pattern == value)
					return;
				pattern = value;
				RaisePropertyChanged(nameof(Pattern));
				owner.Rebuild();
			}
		}
		internal bool Matches(ILocationInfo location) {
			return string.IsNullOrEmpty(pattern) || (location.LineText ?? string.Empty).IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		internal void SetSymbols(IEnumerable<TreeViewItemViewModel> rows) {
			Symbols.Clear();
			foreach (TreeViewItemViewModel row in rows)
				Symbols.Add(row);
		}
	}
}
