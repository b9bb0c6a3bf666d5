using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTag {
	/// <summary>A search rule the filter palette offers by name; KeyChar is the index in the name of the key that picks it.</summary>
	public interface IFilterRule : ISearchRule {
		string Name { get; }
		int KeyChar { get; }
	}

	/// <summary>The filter palette's layout: its rules, the active ones, and the key that picks one.</summary>
	public interface IFiltersLayoutViewModel {
		event EventHandler<EventArgs> ApplyFilter;
		event EventHandler<EventArgs> FilterChanged;
		bool HideAfterApplyFilter { get; }
		bool ChangeStatusOnFilterChanged { get; }
		bool EatKeysInActiveState { get; }
		IEnumerable<ISearchRule> GetActiveSearchRules();
		bool SetFilter(char ch);
	}

	/// <summary>Makes a session's own filter palette view and its view model.</summary>
	public interface IFiltersLayoutPresenterProvider {
		FrameworkElement CreatePresenter(ISmartTagSession session, out IFiltersLayoutViewModel viewModel);
	}

	/// <summary>What a menu's entries find their session by.</summary>
	public interface ISmartTagSessionProvider {
		ISmartTagSession Session { get; }
	}

	/// <summary>How an action's entry is set apart in the menu.</summary>
	public interface ISuggestedActionDecorations {
		bool HasSeparatorBefore { get; }
	}

	/// <summary>An action that shows its entry in an element of its own.</summary>
	public interface IActionPresenterProvider {
		FrameworkElement GetPresenter();
	}

	/// <summary>A plain action: a text, what it does, and the actions under it.</summary>
	public class SuggestedActionImpl : ISuggestedAction, ISearchItem {
		readonly Action invoke;
		readonly IEnumerable<ISuggestedAction> nestedActions;
		public SuggestedActionImpl(string displayText, Action invoke, IEnumerable<ISuggestedAction> nestedActions = null) {
			DisplayText = displayText;
			this.invoke = invoke;
			this.nestedActions = nestedActions;
		}
		public string DisplayText { get; }
		public ImageSource IconSource => null;
		string ISearchItem.FilterText => DisplayText;
		string ISearchItem.SortText => DisplayText;
		public Task<IEnumerable<ISuggestedAction>> GetNestedActions(CancellationToken cancellationToken) {
			return nestedActions == null || !nestedActions.Any() ? null : Task.FromResult(nestedActions);
		}
		public Task<object> GetPreview(CancellationToken cancellationToken) => null;
		public Task Invoke(CancellationToken cancellationToken) {
			if(!cancellationToken.IsCancellationRequested)
				invoke?.Invoke();
			return Task.CompletedTask;
		}
	}
}
