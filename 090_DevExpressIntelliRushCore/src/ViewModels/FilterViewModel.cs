using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;

namespace DevExpress.IntelliRush.Core {
	/// <summary>
	/// The filter bar of the popup: one item per kind of completion, each with its shortcut letter.
	/// A kind can be chosen only while the lists hold entries of it (All always can); the choice goes
	/// to the session's FilterService.
	/// </summary>
	public class FilterViewModel : ViewModelBase {
		public class FilterItem {
			internal FilterItem(FilterViewModel owner, CompletionType type, string name, Key shortcut) {
				Owner = owner;
				Type = type;
				Name = name;
				Shortcut = shortcut;
			}
			FilterViewModel Owner { get; set; }
			public CompletionType Type { get; private set; }
			public string Name { get; private set; }
			public Key Shortcut { get; private set; }
			public bool IsAvailable { get { return Type == CompletionType.All || Owner.available.Contains(Type); } }
			public bool IsSelected { get { return Owner.Context != null && Owner.Context.Filter.Value == Type; } }
			public override string ToString() { return Name; }
		}
		readonly HashSet<CompletionType> available = new HashSet<CompletionType>();
		readonly List<FilterItem> items;
		Visibility visibility = Visibility.Collapsed;
		public FilterViewModel(object parentViewModel) {
			ParentViewModel = parentViewModel;
			items = new List<FilterItem> {
				new FilterItem(this, CompletionType.All, "All", Key.A),
				new FilterItem(this, CompletionType.Namespace, "Namespaces", Key.N),
				new FilterItem(this, CompletionType.Class, "Classes", Key.C),
				new FilterItem(this, CompletionType.Struct, "Structs", Key.S),
				new FilterItem(this, CompletionType.Interface, "Interfaces", Key.I),
				new FilterItem(this, CompletionType.Enum, "Enums", Key.E),
				new FilterItem(this, CompletionType.Delegate, "Delegates", Key.D),
				new FilterItem(this, CompletionType.Method, "Methods", Key.M),
				new FilterItem(this, CompletionType.ExtensionMethod, "Extension methods", Key.X),
				new FilterItem(this, CompletionType.Event, "Events", Key.V),
				new FilterItem(this, CompletionType.Property, "Properties", Key.P),
				new FilterItem(this, CompletionType.Field, "Fields", Key.F),
				new FilterItem(this, CompletionType.Variable, "Locals", Key.L),
				new FilterItem(this, CompletionType.Snippet, "Snippets", Key.T),
			};
		}
		public IIntelliRushSessionContext Context { get { return ServiceContainer.GetService<IIntelliRushSessionContext>(); } }
		IntelliRushViewModel Root { get { return ParentViewModel as IntelliRushViewModel; } }
		public IEnumerable<FilterItem> Items { get { return items; } }
		public Visibility Visibility {
			get { return visibility; }
			private set { SetProperty(ref visibility, value, () => Visibility); }
		}
		public void Show() {
			Visibility = Visibility.Visible;
			Context.Filter.IsShow = true;
		}
		public void Hide() {
			Visibility = Visibility.Collapsed;
			Context.Filter.IsShow = false;
		}
		bool IsAvailable(CompletionType type) { return available.Contains(type); }
		void SetAvailable(CompletionType type, bool value) {
			if(value)
				available.Add(type);
			else
				available.Remove(type);
			RaisePropertyChanged(() => Items);
		}
		public bool StructsAvailable {
			get { return IsAvailable(CompletionType.Struct); }
			set { SetAvailable(CompletionType.Struct, value); }
		}
		/// <summary>
		/// A kind is available when an entry of some list is of that kind.
		/// </summary>
		internal void UpdateAvailability() {
			available.Clear();
			if(Root != null)
				foreach(CompletionSetViewModel set in Root.CompletionSets)
					foreach(CompletionModel model in set.CompletionModels)
						available.Add(model.CompletionType);
			RaisePropertyChanged(() => Items);
		}
		/// <summary>
		/// Chooses the available filter whose shortcut is the key; false when none is.
		/// </summary>
		public bool SetNewFilter(Key key) {
			FilterItem item = items.FirstOrDefault(x => x.Shortcut == key);
			if(item == null || !item.IsAvailable)
				return false;
			Select(item);
			return true;
		}
		public void OnItemSelected(FilterItem item) {
			if(item != null && item.IsAvailable)
				Select(item);
		}
		void Select(FilterItem item) {
			Context.Filter.Value = item.Type;
			if(Root != null && Root.SelectedCompletionSet != null && Root.SelectedCompletionSet.View != null)
				Root.SelectedCompletionSet.View.Refresh();
			RaisePropertyChanged(() => Items);
		}
	}
}
