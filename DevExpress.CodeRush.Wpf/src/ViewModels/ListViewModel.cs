using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.CodeRush.Wpf.ViewModels {
	/// <summary>The items of a list and the selected one, for a list view to bind to.</summary>
	public class ListViewModel<T> : INotifyPropertyChanged {
		T selectedItem;

		public event PropertyChangedEventHandler PropertyChanged;

		public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();
		public T SelectedItem {
			get { return selectedItem; }
			set {
				if (Equals(selectedItem, value))
					return;
				selectedItem = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
			}
		}
		/// <summary>Selects the first item (none when the list is empty).</summary>
		public void SelectFirst() {
			SelectedItem = Items.Count > 0 ? Items[0] : default(T);
		}
	}
}
