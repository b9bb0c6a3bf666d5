using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Navigation;
using DevExpress.CodeRush.Foundation.References.ViewModels;

namespace DevExpress.CodeRush.Foundation.References {
	/// <summary>The references window: shown alone or with a session of places, and stepped through.</summary>
	public interface IReferencesWindowEngine {
		void ShowReferencesWindow();
		void ShowReferencesWindow(string sessionName, IEnumerable<ILocationInfo> locations);
		void ShowReferencesWindow(string sessionName, IEnumerable<ILocationInfo> locations, ScopeFilter scopeFilter);
		Task ShowReferencesWindow(string sessionName, IEnumerable<Microsoft.CodeAnalysis.Location> locations, CancellationToken cancellationToken);
		Task ShowLocationsInReferencesWindow(string sessionName, IEnumerable<ILocationWithInfo> locations, CancellationToken cancellationToken);
		void NavigateToNextReference();
		void NavigateToPreviousReference();
		bool CanNavigateToNextReference();
		bool CanNavigateToPreviousReference();
	}
	/// <summary>Opens the place a listed row stands for in the editor, then calls back.</summary>
	public interface ILocationNavigationService {
		void NavigateToLocation(ILocationViewModel location, System.Action navigated);
	}
}
