using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTaskMenu {
	/// <summary>The menu that shows a session: the actions its filter keeps, in its order.</summary>
	public interface IFilteredActionsProvider {
		IEnumerable<ISuggestedAction> GetFilteredActions();
	}

	/// <summary>What holds the menu's typed text.</summary>
	public interface IFilterTextSource {
		string FilterText { get; }
	}

	/// <summary>A provider that remembers the items last used.</summary>
	public interface IHasRecentItems<T> {
		IEnumerable<T> RecentItems { get; }
	}

	/// <summary>An action whose entry takes the width of a text other than its display text (its length in characters).</summary>
	public interface ITextToMeasureProvider {
		int TextToMeasureLength { get; }
	}
}
