using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTaskMenu;
using DevExpress.CodeRush.Foundation.SmartTag.UI;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTag {
	/// <summary>An entry of the smart-tag menu: its text and icon, the entries under it, and what it does.</summary>
	public interface ISuggestedAction {
		string DisplayText { get; }
		ImageSource IconSource { get; }
		/// <summary>The entries under this one; null when it has none.</summary>
		Task<IEnumerable<ISuggestedAction>> GetNestedActions(CancellationToken cancellationToken);
		Task<object> GetPreview(CancellationToken cancellationToken);
		Task Invoke(CancellationToken cancellationToken);
	}

	public static class SuggestedActionExt {
		public static Task<IEnumerable<ISuggestedAction>> GetNestedActions(this ISuggestedAction action) {
			return action.GetNestedActions(CancellationToken.None);
		}
		public static Task Invoke(this ISuggestedAction action) {
			return action.Invoke(CancellationToken.None);
		}
	}

	/// <summary>Hands a session the actions it offers: it adds them to the session's context.</summary>
	public interface ISuggestedActionsProvider {
		/// <summary>When true, a lone action is run at once instead of showing a menu of one entry.</summary>
		bool AllowInvokeSingleActionInShortcut { get; }
		bool CanPinResult { get; }
		Task GetActions(ISmartTagSessionContext context);
		ISuggestedAction GetDefaultAction();
		void PinResult(string header, IEnumerable<ISuggestedAction> filteredResult);
	}

	/// <summary>What a provider fills while a session collects its actions.</summary>
	public interface ISmartTagSessionContext {
		CancellationToken CancellationToken { get; }
		ISmartTagSession Session { get; }
		IEnumerable<ISuggestedAction> SuggestedActions { get; }
		void AddRange(IEnumerable<ISuggestedAction> actions);
	}

	/// <summary>
	/// The actions a provider adds, kept in the order they were added; adding is safe from the provider's threads, and
	/// nothing is added once the collection is called off.
	/// </summary>
	public class DefaultSmartTagSessionContext : ISmartTagSessionContext {
		readonly List<ISuggestedAction> actions = new List<ISuggestedAction>();
		public DefaultSmartTagSessionContext(CancellationToken cancellationToken, ISmartTagSession session) {
			CancellationToken = cancellationToken;
			Session = session;
		}
		public CancellationToken CancellationToken { get; }
		public ISmartTagSession Session { get; }
		public IEnumerable<ISuggestedAction> SuggestedActions {
			get {
				lock(actions)
					return actions.ToList();
			}
		}
		public void Add(ISuggestedAction action) {
			if(action == null || CancellationToken.IsCancellationRequested)
				return;
			lock(actions)
				actions.Add(action);
		}
		public void AddRange(IEnumerable<ISuggestedAction> actions) {
			if(actions == null)
				return;
			foreach(var action in actions)
				Add(action);
		}
	}

	public enum HeaderMode {
		None,
		Text,
		Custom
	}

	/// <summary>The header of a session's menu.</summary>
	public interface IHeaderProvider {
		string GetHeaderText();
		/// <summary>The header's element, in the menu's text properties.</summary>
		FrameworkElement CreateHeader(IPresenterPropertiesProvider presenterPropertiesProvider);
	}

	/// <summary>How a session's menu looks and behaves.</summary>
	public interface ISessionProperties {
		bool ShowHeader { get; set; }
		bool ShowProgress { get; set; }
		bool ShowFilterByDefault { get; set; }
		bool ShowFilterPallete { get; set; }
		HeaderMode HeaderMode { get; set; }
		IHeaderProvider HeaderProvider { get; set; }
		string FilterText { get; set; }
		bool CenterUI { get; set; }
		object TargetUIElement { get; set; }
		/// <summary>The menu's text header, when its header provider gives none.</summary>
		string HeaderText { get; set; }
		/// <summary>The search rules besides the typed text's; the filter palette offers those that are filter rules.</summary>
		IEnumerable<ISearchRule> FilterRules { get; set; }
		IEnumerable<ISortingRule> SortingRules { get; set; }
		/// <summary>Makes the filter palette's view; none: the palette lays out the filter rules itself.</summary>
		IFiltersLayoutPresenterProvider FiltersLayoutPresenterProvider { get; set; }
		/// <summary>The menu showing the session, which hands out the actions its filter keeps.</summary>
		IFilteredActionsProvider FilteredActionsProvider { get; set; }
		bool UseTreeViewLayout { get; set; }
		/// <summary>The provider's recent actions are listed first, until something is typed.</summary>
		bool ShowRecentItems { get; set; }
		bool AllowWhiteSpacesInFilter { get; set; }
		/// <summary>The menu lists nothing until the first character is typed.</summary>
		bool WaitForFirstCharacterTyped { get; set; }
		/// <summary>The size the user drags the menu to is kept for the next menu.</summary>
		bool StoreUserDefinedUISize { get; set; }
	}

	public class DefaultSessionProperties : ISessionProperties {
		public bool ShowHeader { get; set; }
		public bool ShowProgress { get; set; }
		public bool ShowFilterByDefault { get; set; }
		public bool ShowFilterPallete { get; set; }
		public HeaderMode HeaderMode { get; set; }
		public IHeaderProvider HeaderProvider { get; set; }
		public string FilterText { get; set; }
		public bool CenterUI { get; set; }
		public object TargetUIElement { get; set; }
		public string HeaderText { get; set; }
		public IEnumerable<ISearchRule> FilterRules { get; set; }
		public IEnumerable<ISortingRule> SortingRules { get; set; }
		public IFiltersLayoutPresenterProvider FiltersLayoutPresenterProvider { get; set; }
		public IFilteredActionsProvider FilteredActionsProvider { get; set; }
		public bool UseTreeViewLayout { get; set; }
		public bool ShowRecentItems { get; set; }
		public bool AllowWhiteSpacesInFilter { get; set; }
		public bool WaitForFirstCharacterTyped { get; set; }
		public bool StoreUserDefinedUISize { get; set; }
	}

	/// <summary>The filter a menu applies: its search and sorting rules and the typed text.</summary>
	public class FilterChangedEventArgs : EventArgs {
		public FilterChangedEventArgs(ISearchRule[] searchRules, ISortingRule[] sortingRules, string filterText) {
			SearchRules = searchRules;
			SortingRules = sortingRules;
			FilterText = filterText;
		}
		public ISearchRule[] SearchRules { get; }
		public ISortingRule[] SortingRules { get; }
		public string FilterText { get; }
		/// <summary>Set by a session that filters its actions itself: the menu then doesn't.</summary>
		public bool Handled { get; set; }
	}

	/// <summary>Shows a session: the element that hosts its menu.</summary>
	public interface ISmartTagPresenter {
		UIElement GetSurfaceElement(Visual visualElement);
	}

	public interface ISmartTagPresenterProvider {
		ISmartTagPresenter GetSmartTagPresenter(ISmartTagSession session);
	}

	/// <summary>One showing of the smart-tag menu: the actions its provider gave, collected when it starts.</summary>
	public interface ISmartTagSession {
		bool CollectingItems { get; }
		ISmartTagSessionContext Context { get; }
		bool Dismissing { get; }
		bool IsDismissed { get; }
		ISmartTagPresenter Presenter { get; }
		ISessionProperties Properties { get; }
		IEnumerable<ISuggestedAction> SuggestedActions { get; }
		ISuggestedActionsProvider SuggestedActionsProvider { get; }
		event EventHandler Dismissed;
		event EventHandler Recalculated;
		event EventHandler<FilterChangedEventArgs> FilterChanged;
		void Dismiss();
		void SignalFilterChanged(FilterChangedEventArgs ea);
		void SignalRecalculated();
		void Start();
		ISuggestedAction GetDefaultAction(string filterText);
	}

	public class SessionStartedAtCaretEventArgs : EventArgs {
		public SessionStartedAtCaretEventArgs(bool showTagGlyph) {
			ShowTagGlyph = showTagGlyph;
		}
		public bool ShowTagGlyph { get; }
	}

	/// <summary>Starts smart-tag sessions; at most one is active.</summary>
	public interface ISmartTagSessionManager {
		ISmartTagSession ActiveSession { get; }
		event EventHandler<SessionStartedAtCaretEventArgs> SessionStartedAtCaret;
		void StartSession(ISuggestedActionsProvider suggestedActionsProvider, ISmartTagPresenterProvider presenterProvider = null, ISessionProperties sessionProperties = null);
		void StartSessionAtCaret(ISuggestedActionsProvider suggestedActionsProvider, bool showTagGlyph = false, ISmartTagPresenterProvider presenterProvider = null, ISessionProperties sessionProperties = null);
		void CloseAllSessions();
	}

	/// <summary>The smart-tag service as the engine exports it (its session manager's part).</summary>
	public interface ISmartTagServices {
	}
}
