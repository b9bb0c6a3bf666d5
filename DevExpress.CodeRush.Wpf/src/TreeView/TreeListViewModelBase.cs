using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Wpf.TreeView.ViewModel {
	public partial interface ITreeListViewModel {
		INavigationViewModel NavigationModel { get; }
	}

	/// <summary>
	/// A tree list's view model: its root rows (added and removed by commands, kept in the order WrapRootRowsInternal
	/// gives: by display name unless a derived list keeps its own), the selected row(s), each row's children, and its
	/// navigation model. A list that doesn't navigate within itself (AllowNavigationItself false: search results,
	/// analysis) asks its navigation model to navigate to a row when the row is selected.
	/// </summary>
	public abstract class TreeListViewModelBase : ViewModelBase, ITreeListViewModel, IScopeProvider<ITreeListRow> {
		IEnumerable<ITreeListRow> rootRows = new ITreeListRow[0];
		ITreeListRow selectedRow;
		IEnumerable<ITreeListRow> selectedRows;
		INavigationViewModel navigationModel;
		ICommand addRootRows, removeRootRows, select;

		protected virtual INavigationViewModel CreateNavigationModel() => new NavigationViewModel(this);
		protected virtual IEnumerable<ITreeListRow> WrapRootRowsInternal(IEnumerable<ITreeListRow> rows) {
			return rows.OrderBy(row => row, new DefaultTreeListRowComparer());
		}

		public INavigationViewModel NavigationModel => navigationModel ?? (navigationModel = CreateNavigationModel());
		/// <summary>The navigation model's requests (shared where lists share one model).</summary>
		public event EventHandler<INavigationCommandArgs> BeforeNavigationRequested {
			add { NavigationModel.BeforeNavigationRequested += value; }
			remove { NavigationModel.BeforeNavigationRequested -= value; }
		}
		public event EventHandler<INavigationCommandArgs> NavigationRequested {
			add { NavigationModel.NavigationRequested += value; }
			remove { NavigationModel.NavigationRequested -= value; }
		}
		public virtual bool AllowNavigationItself => true;
		/// <summary>The rows the list's searches and analyses run over: its roots.</summary>
		public virtual IEnumerable<ITreeListRow> Scope => RootRows;

		public IEnumerable<ITreeListRow> RootRows {
			get { return rootRows; }
			set {
				rootRows = WrapRootRowsInternal(value ?? Enumerable.Empty<ITreeListRow>()).ToList();
				RaisePropertyChanged(nameof(RootRows));
			}
		}
		public ITreeListRow SelectedRow {
			get { return selectedRow; }
			set {
				if (Equals(selectedRow, value))
					return;
				selectedRow = value;
				RaisePropertyChanged(nameof(SelectedRow));
				var target = value as ISupportNavigation;
				if (!AllowNavigationItself && target != null)
					NavigationModel.RequestNavigation(target);
			}
		}
		object ITreeListViewModel.SelectedRow => SelectedRow;
		public IEnumerable<ITreeListRow> SelectedRows {
			get { return selectedRows; }
			set {
				selectedRows = value;
				RaisePropertyChanged(nameof(SelectedRows));
			}
		}

		/// <summary>Adds rows (a list of rows or one row) to the roots; rows already there stay once.</summary>
		public ICommand AddRootRows => addRootRows ?? (addRootRows = RelayCommandExt.Command(rows => RootRows = RootRows.Concat(Rows(rows).Except(RootRows)).ToList(), rows => Rows(rows).Any(), false));
		/// <summary>Removes rows from the roots; a removed selected row is unselected.</summary>
		public ICommand RemoveRootRows => removeRootRows ?? (removeRootRows = RelayCommandExt.Command(DoRemoveRootRows, rows => Rows(rows).Any(), false));
		public ICommand Select => select ?? (select = RelayCommandExt.Command(row => SelectedRow = (ITreeListRow)row, row => row is ITreeListRow, false));

		void DoRemoveRootRows(object rows) {
			var removed = Rows(rows).ToList();
			RootRows = RootRows.Except(removed).ToList();
			if (selectedRow != null && removed.Contains(selectedRow))
				SelectedRow = null;
		}
		static IEnumerable<ITreeListRow> Rows(object rows) {
			var row = rows as ITreeListRow;
			if (row != null)
				return new[] { row };
			return (rows as IEnumerable)?.OfType<ITreeListRow>() ?? Enumerable.Empty<ITreeListRow>();
		}

		/// <summary>A row's children, as the row's kind gives them (its Children).</summary>
		public virtual IEnumerable<ITreeListRow> GetChildren(ITreeListRow row) {
			var children = row?.GetType().GetProperty("Children")?.GetValue(row) as IEnumerable;
			return children?.OfType<ITreeListRow>() ?? Enumerable.Empty<ITreeListRow>();
		}
		/// <summary>Expanding a row collects its children.</summary>
		public void Expand(ITreeListRow row) {
			GetChildren(row).ToList();
		}
	}
}
