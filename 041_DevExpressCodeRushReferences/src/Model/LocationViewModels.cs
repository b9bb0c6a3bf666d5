using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.Foundation.References.ViewModels {
	/// <summary>A row of the references tree.</summary>
	public interface INodeViewModel {
		string DisplayName { get; }
	}
	/// <summary>A row that stands for a listed place.</summary>
	public interface ILocationViewModel : INodeViewModel {
		ILocationInfo Location { get; }
	}
	/// <summary>A place with its line and column, shown beside its line's text.</summary>
	public interface ISourceLocationViewModel : ILocationViewModel {
		string GetLocationText();
	}
	/// <summary>A scope group of the tree (project, folder, file, namespace, class, member) and how many places it holds.</summary>
	public interface ILocationParentViewModel : INodeViewModel {
		int LocationsCount { get; }
	}

	public class LocationViewModel : RowViewModel, ISourceLocationViewModel {
		public LocationViewModel(ILocationInfo location)
			: base((location.LineText ?? string.Empty).Trim()) {
			Location = location;
		}
		public ILocationInfo Location { get; }
		public string GetLocationText() {
			return Location.Line > 0 ? Location.Line + "," + Location.Column : string.Empty;
		}
	}

	public class LocationParentViewModel : RowViewModel, ILocationParentViewModel {
		public LocationParentViewModel(string displayName) : base(displayName) { }
		public int LocationsCount => Children.Sum(c => c is LocationParentViewModel parent ? parent.LocationsCount : 1);
	}

	/// <summary>The references as a tree list: its places, grouped by the scopes its filter shows.</summary>
	public interface ILocationsViewModel {
		IEnumerable<ILocationInfo> Locations { get; }
		void Refresh(IEnumerable<ILocationInfo> locations);
	}
	/// <summary>The sessions of the references window.</summary>
	public interface ISessionsViewModel {
		void NavigateToLocation(ILocationViewModel location);
	}
	/// <summary>One session (one search) of the references window.</summary>
	public interface ISessionViewModel {
		ISessionsViewModel Parent { get; }
		string Name { get; }
		IEnumerable<ILocationInfo> GetLocations();
	}
}
