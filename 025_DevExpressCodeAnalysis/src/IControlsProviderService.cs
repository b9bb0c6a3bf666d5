using System.Collections.Generic;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// Makes the engine's smart-tag menu as a control of its own, over given actions (the smart-tag model's), for a host
	/// menu to show: with a filter text, a default action (with the refactoring that takes the filter text) and header lines.
	/// </summary>
	public interface IControlsProviderService {
		IHasFilterText GetSmartTagControl(IEnumerable<object> suggestedActions, string filterText = null, object defaultSuggestedAction = null, params string[] headerTextLines);
	}
}
