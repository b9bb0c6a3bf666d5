using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using System.Linq.Expressions;
using DevExpress.Mvvm;
#if CLR45
using System.Threading.Tasks;
#endif

namespace DevExpress.CodeRush.Intellisense.UI {
	public partial class HierarchyFilterViewModel : ViewModelBase {
		const string hint = "&Hierarchy";
		StatusHintViewModel statusHint;
		IntelliRushViewModel viewModel;
		IHierarchyTypeOrganizer typeOrganizer;
		IOverloadSearcher searcher;
		IDictionary<string, IEnumerable<ITypeSymbol>> completionTypesMap;
		Visibility visibility;
		Visibility overlayVisibility;
		IEnumerable<FilterItem> column;
		IEnumerable<ITypeSymbol> filterTypes;
		bool available;
		bool filterActive;

		public HierarchyFilterViewModel(IntelliRushViewModel viewModel, StatusHintViewModel statusHint, IHierarchyTypeOrganizer typeOrganizer, IOverloadSearcher searcher) {
			this.viewModel = viewModel;
			this.statusHint = statusHint;
			this.typeOrganizer = typeOrganizer;
			this.searcher = searcher;
			this.Item = FilterItem.Create(this, hint, CompletionType.Keyword, () => Available);
			this.ItemSelected = new DelegateCommand(OnItemSelected);
			this.FilterActive = false;
		}

		void ChangeVisibility() {
			if(this.Visibility == Visibility.Collapsed) {
				this.Visibility = System.Windows.Visibility.Visible;
				if(this.Column == null)
					InitializeColumn();
			}
			else if (this.Visibility == Visibility.Visible) {
				this.Visibility = System.Windows.Visibility.Collapsed;
				this.OverlayVisibility = System.Windows.Visibility.Collapsed;
			}
		}
		void OnItemSelected() {
			ChangeVisibility();
		}
		bool SetColumn() {
			IDictionary<string, IEnumerable<ITypeSymbol>> map = typeOrganizer.GetColumnTypesMap(this.completionTypesMap);
			if(map == null || map.Count == 0)
				return false;
			List<FilterItem> list = new List<FilterItem>();
			foreach(KeyValuePair<string, IEnumerable<ITypeSymbol>> item in map)
				list.Add(new HierarchyFilterItem(this, item.Key, item.Value));
			list.Reverse();
			this.Column = list;
			return true;
		}
		void SetColumn(System.Threading.Tasks.Task<IDictionary<string, IEnumerable<ITypeSymbol>>> task) {
			SetColumn(task.Result);
		}
		Key TranslateToDKeyIfNeeded(Key key) {
			switch (key) {
				case Key.NumPad0: return Key.D0;
				case Key.NumPad1: return Key.D1;
				case Key.NumPad2: return Key.D2;
				case Key.NumPad3: return Key.D3;
				case Key.NumPad4: return Key.D4;
				case Key.NumPad5: return Key.D5;
				case Key.NumPad6: return Key.D6;
				case Key.NumPad7: return Key.D7;
				case Key.NumPad8: return Key.D8;
				case Key.NumPad9: return Key.D9;
			}
			return key;
		}
		bool SetFilterInternal(Key key, bool ctrlPressing, bool shiftPressing) {
			IEnumerable<ITypeSymbol> typeSymbols = this.typeOrganizer.GetTypes(key, ctrlPressing, shiftPressing);
			if(typeSymbols == null)
				return false;
			this.filterTypes = typeSymbols;
			this.FilterActive = !this.typeOrganizer.IsIncludeAll(key, ctrlPressing, shiftPressing);
			return true;
		}
		#region internal members
		internal void SetColumn(IDictionary<string, IEnumerable<ITypeSymbol>> map) {
			this.completionTypesMap = map;
			if(!SetColumn()) {
				this.Visibility = System.Windows.Visibility.Collapsed;
				this.Available = false;
			}
			this.OverlayVisibility = System.Windows.Visibility.Collapsed;
		}
		#endregion
		#region public members
		public void ClearColumn() {
			this.Column = null;
		}
		public void Hide() {
			this.Visibility = System.Windows.Visibility.Collapsed;
			this.OverlayVisibility = System.Windows.Visibility.Collapsed;
		}
		public bool HandleItemSelected(FilterItem item) {
			HierarchyFilterItem hierarchyItem = item as HierarchyFilterItem;
			if(hierarchyItem == null)
				return false;
			this.filterTypes = hierarchyItem.Types;
			this.FilterActive = true;
			return true;
		}
		public bool BuildStatusHint() {
			if(!this.FilterActive || this.filterTypes == null)
				return false;
			ITypeSymbol baseType = this.filterTypes.LastOrDefault();
			ITypeSymbol derivedType = this.filterTypes.FirstOrDefault();
			if(baseType == null || derivedType == null)
				return false;
			if(baseType == derivedType) this.statusHint.OnHierarchyActive(derivedType.Name, null);
			else this.statusHint.OnHierarchyActive(derivedType.Name, baseType.Name);
			return true;
		}
		public bool CanSetFilter() {
			if(this.Visibility != System.Windows.Visibility.Visible)
				return false;
			if(!this.Available)
				return false;
			return true;
		}
		public bool SetFilter(Key key, bool ctrlPressing, bool shiftPressing) {
			if(!CanSetFilter())
				return false;
			key = TranslateToDKeyIfNeeded(key);
			return SetFilterInternal(key, ctrlPressing, shiftPressing);
		}
		public bool TrySetFilter(KeyboardDevice device, Key key, bool ctrlPressing, bool shiftPressing) {
			if(!device.IsKeyDown(key))
				return false;
			return SetFilter(key, ctrlPressing, shiftPressing);
		}
		public bool HandleKey(System.Windows.Input.Key key) {
			if(key == Key.H) {
				if(!this.Available)
					return false;
				ChangeVisibility();
				return true;
			}
			return false;
		}
		public bool Percolate(string text) {
			if(string.IsNullOrEmpty(text))
				return false;
			if(!FilterActive)
				return true;
			if(filterTypes == null)
				return false;
			IEnumerable<ITypeSymbol> typeSymbols;
			if(!completionTypesMap.TryGetValue(text, out typeSymbols) || typeSymbols == null)
				return false;
			foreach(ITypeSymbol ts in typeSymbols)
				foreach(ITypeSymbol filterType in this.filterTypes)
					if(ts == filterType)
						return true;
			return false;
		}
		#endregion
		internal IEnumerable<ITypeSymbol> FilterTypes { get { return filterTypes; } }
		public ICommand ItemSelected { get; set; }
		public FilterItem Item { get; set; }
		public Visibility Visibility { get { return visibility; } set { SetProperty(ref visibility, value, () => Visibility); } }
		public Visibility OverlayVisibility { get { return overlayVisibility; } set { SetProperty(ref overlayVisibility, value, () => OverlayVisibility); } }
		public IEnumerable<FilterItem> Column { get { return column; } set { SetProperty(ref column, value, () => Column); } }
		public bool Available {
			get { return available; }
			set {
				available = value;
				RaisePropertyChanged("Available");
			}
		}
		public bool FilterActive {
			get { return filterActive; }
			set {
				filterActive = value;
				RaisePropertyChanged("FilterActive");
			}
		}
	}
}
