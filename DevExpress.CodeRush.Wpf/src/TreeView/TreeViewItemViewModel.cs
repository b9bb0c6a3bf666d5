using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Wpf.TreeView.DataModel {
	/// <summary>
	/// The rows a tree list shows and navigates: its roots, each row's children, and the row that is active
	/// (selected); expanding a row shows its children.
	/// </summary>
	public interface IScopeProvider<T> {
		System.Collections.Generic.IEnumerable<T> RootRows { get; }
		System.Collections.Generic.IEnumerable<T> GetChildren(T row);
		void Expand(T row);
		T SelectedRow { get; set; }
	}
}

namespace DevExpress.CodeRush.Wpf.TreeView.ViewModel {
	/// <summary>A row of a tree view: its name, its parent, its children and whether they are shown.</summary>
	public class TreeViewItemViewModel : INotifyPropertyChanged {
		bool isExpanded;

		public TreeViewItemViewModel(string displayName) {
			DisplayName = displayName;
			Children = new ObservableCollection<TreeViewItemViewModel>();
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public string DisplayName { get; protected set; }
		public TreeViewItemViewModel Parent { get; private set; }
		public ObservableCollection<TreeViewItemViewModel> Children { get; }
		public bool IsExpanded {
			get { return isExpanded; }
			set {
				if (isExpanded == value)
					return;
				isExpanded = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
			}
		}
		public void AddChild(TreeViewItemViewModel child) {
			child.Parent = this;
			Children.Add(child);
		}
		/// <summary>The first child (all descendants when deep, depth first) that matches; null when none does.</summary>
		public TreeViewItemViewModel FindFirstChild(Func<object, bool> match, bool deep) {
			foreach (TreeViewItemViewModel child in Children) {
				if (match(child))
					return child;
				if (deep) {
					TreeViewItemViewModel found = child.FindFirstChild(match, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}
		/// <summary>The row itself when it matches, else its first matching child.</summary>
		public TreeViewItemViewModel FindFirstChildOrItself(Func<object, bool> match, bool deep) {
			return match(this) ? this : FindFirstChild(match, deep);
		}
		/// <summary>The last matching row of the subtree in display order (the deepest last one), the row itself last.</summary>
		public TreeViewItemViewModel FindLastChildOrItself(Func<object, bool> match, bool deep) {
			foreach (TreeViewItemViewModel child in Children.Reverse()) {
				TreeViewItemViewModel found = deep ? child.FindLastChildOrItself(match, true) : (match(child) ? child : null);
				if (found != null)
					return found;
			}
			return match(this) ? this : null;
		}
		public void ExpandAll() {
			IsExpanded = true;
			foreach (TreeViewItemViewModel child in Children)
				child.ExpandAll();
		}
		public override string ToString() => DisplayName;
	}
	/// <summary>A row of a tree list.</summary>
	public class RowViewModel : TreeViewItemViewModel, ITreeListRow {
		public RowViewModel(string displayName) : base(displayName) { }
	}
	/// <summary>A tree list's view model: the row selected in it.</summary>
	public partial interface ITreeListViewModel {
		object SelectedRow { get; }
	}
}
