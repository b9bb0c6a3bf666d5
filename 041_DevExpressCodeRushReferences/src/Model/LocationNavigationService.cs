using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Navigation;
using DevExpress.CodeRush.Foundation.References.ViewModels;

namespace DevExpress.CodeRush.Foundation.References {
	/// <summary>
	/// Opens a listed place through the IDE's navigation service: a place in source or XAML with its span selected,
	/// any other at its line; a place of no file (a symbol of an assembly) opens nothing.
	/// </summary>
	[Export(typeof(ILocationNavigationService))]
	public class LocationNavigationService : ILocationNavigationService {
		[Import(AllowDefault = true)]
		public INavigationService Navigation { get; set; }

		public void NavigateToLocation(ILocationViewModel location, Action navigated) {
			ILocationInfo info = location?.Location;
			if (info == null || string.IsNullOrEmpty(info.FilePath) || Navigation == null)
				return;
			if (info is ISourceLocationInfo source)
				Navigation.JumpToSource(info.FilePath, source.Span, true);
			else if (info is XamlLocationInfo xaml)
				Navigation.JumpToSource(info.FilePath, xaml.Span, true);
			else
				Navigation.JumpToSourceLine(info.FilePath, info.Line, true);
			navigated?.Invoke();
		}
	}
}
