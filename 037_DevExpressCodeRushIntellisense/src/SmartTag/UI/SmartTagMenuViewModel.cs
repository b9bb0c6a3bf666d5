/*
 * Drives a smart-tag menu. When a session is set, the view model builds a search model of item
 * view models from the session's suggested actions, or from its recent items. That model is
 * filtered on a background task, either 100 ms after the last filter-text change or when the
 * filter pallette asks, and the result goes into a CollectionViewSource that the view binds to.
 * Keyboard commands and mouse-wheel events come in through host services and are routed to the
 * pallette, the search box, the selected item, commit, typing or list navigation. Sizing is worked
 * out once per session and applied only after a character has been typed and loading progress is
 * hidden.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using DevExpress.Mvvm;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Intellisense.UI;
using IRMouseWheelEventArgs = DevExpress.CodeRush.Intellisense.IntelliRush.IRMouseWheelEventArgs;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Wpf.UI;
using DevExpress.Utils;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTaskMenu;
using DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit;
using System.Collections.Generic;
using System.Collections.Immutable;
using System;
using System.Linq;
using System.Windows.Threading;
using System.Collections;
using System.Threading.Tasks;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Foundation.Shortcuts;
using System.Xaml;
using System.Windows.Data;
using System.ComponentModel;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
	public partial class SmartTagMenuViewModel : PresenterPropertiesOwner, ISmartTagSessionProvider, IFilterTextSource, IFilteredActionsProvider, IViewMinMaxBoundsProvider {
		const string STR_ElementNotFoundText = "Elements not found";
		CollectionViewSource collectionViewSource;
		SearchModel currenModel;
		/// <summary>
		/// Belongs to the newest filter run. ApplyFilter replaces it and CancelFiltering cancels
		/// and clears it, so only the latest run can write its result to the view.
		/// </summary>
		CancellationTokenSource filterCancellationTokenSource;
		string filterText;
		bool loading;
		SmartTagMenuItemViewModel selectedItem;
		ISmartTagSession session;
		bool showFilterText;
		bool showPinResultButton;
		bool viewIsEmpty;
		FilterPalletteViewModel filterPallette;
		string pinResultButtonHint;
		bool showHeader;
		bool characterTyped;
		readonly DefaultWordSpansFactory wordSpansFactory = new DefaultWordSpansFactory();
		DispatcherTimer filterTimer;
		/// <summary>
		/// Holds the width and height bounds computed by SetOptimalSize until SetMinMaxSizeIfNeeded
		/// finds a typed character and no loading progress. It is cleared after it runs, so it is
		/// applied at most once.
		/// </summary>
		Action postponedSetMinMaxSizeAction;
		bool filterTextChanged;
		/// <summary>
		/// Guards SetMaxSizeIfNeeded so the screen-based caps are applied once. SetOptimalSize also
		/// sets it, which stops the simpler caps once optimal sizing has started.
		/// </summary>
		bool maxSizeIsSet;
		bool isFilterPalletteVisible;
		/// <summary>
		/// Hands the one shared DefaultWordSpansFactory to every DefaultSearchRule that
		/// GetActiveSearchRules creates.
		/// </summary>
		Func<IWordSpansFactory> wordSpansFactoryProvider;
		bool filterTimerStarted;
		bool applyingFilter;
		IDocumentViewRedirectService documentViewRedirectService;
		/// <summary>
		/// Reset by HookSession so each session gets one optimal-size pass.
		/// </summary>
		bool optimalSizeSet;
		bool eventsHooked;
		bool showLoadingProgress;
		/// <summary>
		/// True while the list shows the session's recent items instead of its suggested actions.
		/// While it is set, SetModelFromSession keeps the current model and SetOptimalSize skips
		/// sizing.
		/// </summary>
		bool recentItemsShowed;

		/// <summary>
		/// Registers itself as a service, creates the commands, and connects the filter pallette's
		/// events and its parent view model. All of this happens before any session is set.
		/// </summary>
		public SmartTagMenuViewModel() {
			wordSpansFactoryProvider = () => wordSpansFactory;
			collectionViewSource = new CollectionViewSource();
			Loading = false;
			CharacterTyped = false;
			FilterTextChanged = false;
			RegisterService(this);
			PinResultCommand = new DelegateCommand(PinResult);
			CancelCommand = new DelegateCommand(Cancel);
			FilterPallette = new FilterPalletteViewModel();
			FilterPallette.ApplyFilter += ehFilterPalletteApplyFilter;
			FilterPallette.Shown += ehFilterPalletteShown;
			((ISupportParentViewModel)FilterPallette).ParentViewModel = this;
			SizeChangedCommand = new DelegateCommand<FrameworkElement>(OnSizeChanged);
		}

		void ehFilterPalletteShown(object sender, EventArgs e) {
			try {
				IsFilterPalletteVisible = true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// A rule change in the pallette filters at once, without the timer, unless the session
		/// takes over the filtering through ShouldFilter.
		/// </summary>
		void ehFilterPalletteApplyFilter(object sender, EventArgs e) {
			try {
				if (ShouldFilter())
					ApplyFilter();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		public event EventHandler FilterApplied;

		/// <summary>
		/// Debounce: each call throws away the pending timer and starts a new one. Typing five
		/// characters quickly therefore gives one filter run, 100 ms after the last keystroke.
		/// </summary>
		void StartFilterTimer() {
			lock (this) {
				StopTimer();
				StartTimer();
			}
		}

		void StartTimer() {
			filterTimerStarted = true;
			filterTimer = new DispatcherTimer();
			filterTimer.Interval = TimeSpan.FromMilliseconds(100);
			filterTimer.Tick += ehFilterTimerTick;
			filterTimer.Start();
		}

		/// <summary>
		/// The timer is stopped on its first tick, so each start produces at most one filter pass.
		/// When the session handles the filter itself, only the loading state is refreshed.
		/// </summary>
		void ehFilterTimerTick(object sender, EventArgs e) {
			try {
				lock (this) {
					StopTimer();
				}
				if (ShouldFilter()) {
					ApplyFilter();
				}
				else {
					UpdateLoadingState();
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Signals the session with the active search rules, sorting rules and text. If the session
		/// marks the args Handled, it does the filtering and this returns false. If an exception is
		/// thrown, this returns true so local filtering still runs.
		/// </summary>
		internal bool ShouldFilter() {
			try {
				var filterChangedEventArgs = new FilterChangedEventArgs(GetActiveSearchRules(), GetSortingRules(), FilterText);
				Session?.SignalFilterChanged(filterChangedEventArgs);
				return !filterChangedEventArgs.Handled;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return true;
			}
		}

		void StopTimer() {
			try {
				if (filterTimer == null)
					return;
				filterTimer.Tick -= ehFilterTimerTick;
				filterTimer.Stop();
				filterTimer = null;
			}
			finally {
				// Set in finally, so the flag is cleared even when no timer exists.
				filterTimerStarted = false;
			}
		}

		/// <summary>
		/// Runs when FilterText changes. If recent items are showing, the first edit drops them.
		/// FilterTextChanged is now true, so ShowRecentItems is false and PickUpItemsFromSession
		/// rebuilds the model from the session's actions and filters it at once, skipping the
		/// timer.
		/// </summary>
		internal void OnFilterTextChanged() {
			FilterTextChanged = true;
			CancelFiltering();
			ShowFilterTextBox();
			if (recentItemsShowed) {
				RecentItemsShowed = false;
				BeginInvoke(PickUpItemsFromSession);
				return;
			}
			StartFilterTimer();
		}

		/// <summary>
		/// Cancels the previous run, then filters on a background task. The token is checked before
		/// the result is read and again on the UI thread, so a run overtaken between those points
		/// changes nothing. A null result keeps the previous model. The second continuation raises
		/// FilterApplied even for a cancelled run.
		/// </summary>
		void ApplyFilter() {
			try {
				applyingFilter = true;
				CancelFiltering();
				filterCancellationTokenSource = new CancellationTokenSource();
				CancellationToken token = filterCancellationTokenSource.Token;
				Task<SearchModel> filterTask = Filter(token);
				filterTask.ContinueWith(t => {
					try {
						if (token.IsCancellationRequested) return;
						SearchModel result = filterTask.Result;
						// Continuations run off the UI thread, so model and view updates are marshalled back
						// through BeginInvoke.
						BeginInvoke(() => {
							if (token.IsCancellationRequested) return;
							if (result != null) currenModel = result;
							applyingFilter = false;
							SetViewFromModel();
							// The first filtered result after any text change marks a character as
							// typed. That can apply the postponed size bounds and show the pin
							// button.
							CharacterTyped = characterTyped || filterTextChanged;
						});
					}
					catch (Exception ex) {
						Log.SendException(ex);
					}
				}).ContinueWith(b => {
					OnFilterApplied();
					applyingFilter = false;
				}).ConfigureAwait(false);
			}
			catch (Exception ex) {
				Log.SendException(ex);
				applyingFilter = false;
			}
		}

		void Cancel() {
			try {
				if(session != null) 
					session.Dismiss();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// While items are still loading or being collected, ViewIsEmpty keeps its previous value.
		/// </summary>
		void CheckIfViewIsEmpty() {
			if (Loading || (Session?.CollectingItems ?? false)) return;
			ViewIsEmpty = Items == null || !Items.Any();
		}

		bool CommandExecutedBySelectedItem(KeyboardCommand command, string typedString) {
			var item = SelectedItem;
			if (item != null && item.ExecuteCommand(command, typedString))
				return true;
			return false;
		}

		void ehDismissed(object sender, EventArgs e) {
			try {
				UnHookSession();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		void ehExecuteKeyboardCommand(object sender, KeyboardCommandEventArgs e) {
			try {
				e.Handled = ExecuteKeyboardCommand(e.Command, e.TypedString);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		void ehPreprocessMouseWheel(object sender, IRMouseWheelEventArgs e) {
			try {
				PreprocessMouseWheel(e);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		void ehRecalculated(object sender, EventArgs e) {
			BeginInvoke(PickUpItemsFromSession);
		}

		/// <summary>
		/// The model is rebuilt before filtering so the filter works on fresh items. Sizing comes
		/// last because SetOptimalSize reads the session's actions and the header and filter-box
		/// visibility.
		/// </summary>
		void PickUpItemsFromSession() {
			SetModelFromSession();
			ApplyFilter();
			UpdateLoadingState();
			SetOptimalSize();
		}

		internal bool SuppressFiltering { get; set; }

		/// <summary>
		/// Dismiss sits in finally, so the menu closes even if applying the action throws. A commit
		/// is always reported as handled.
		/// </summary>
		bool HandleCommit() {
			try {
				if (SelectedItem != null)
					SelectedItem.ApplySuggestedAction();
			}
			finally {
				Session.Dismiss();
			}
			return true;
		}

		void HookCommands() {
			var factory = this.GetService<ISmartTagCommandFactory>();
			if (factory != null) {
				factory.ExecuteKeyboardCommand += ehExecuteKeyboardCommand;
				factory.RedirectKeyPressedHandler += ehRedirectKeyPressedHandler;
			}
		}

		/// <summary>
		/// Cached on first success. While the service is missing, each access looks it up again.
		/// </summary>
		IDocumentViewRedirectService DocumentViewRedirectService {
			get {
				if (documentViewRedirectService == null)
					documentViewRedirectService = this.GetService<IDocumentViewRedirectService>();
				return documentViewRedirectService;
			}
		}

		void HookMouseEvents() {
			IMouseEventsProvider mouseEventsProvider = this.GetService<IMouseEventsProvider>();
			if (mouseEventsProvider != null)
				mouseEventsProvider.PreprocessMouseWheel += ehPreprocessMouseWheel;
		}
		/// <summary>
		/// If the session does not wait for a first character, CharacterTyped and FilterTextChanged
		/// are forced true so the list shows at once. Items are loaded later on the dispatcher. The
		/// session's filter text is set last, going through the FilterText setter, and its text is
		/// then fully selected.
		/// </summary>
		void HookSession() {
			optimalSizeSet = false;
			if (Session != null) {
				Session.Dismissed += ehDismissed;
				Session.Recalculated += ehRecalculated;
			}
			StartFilterPallette();
			SetFilteredActionsProvider();
			Loading = Session != null && Session.CollectingItems;
			CharacterTyped = characterTyped || !WaitForFirstCharacterTyped;
			FilterTextChanged = FilterTextChanged || !WaitForFirstCharacterTyped;
			BeginInvoke(PickUpItemsFromSession);
			SetupHeader();
			SetShowLoadingProgress();
			SetMaxSizeIfNeeded();
			SetPinResultButtonState();
			SetFilterTextFromSession(Session?.Properties?.FilterText);
			RaisePropertiesChanged(nameof(UseTreeViewLayout));
		}

		void SetFilterTextFromSession(string filterText) {
			if (string.IsNullOrEmpty(filterText))
				return;
			FilterText = filterText;
			if (DocumentViewRedirectService != null)
				DocumentViewRedirectService.SelectAll();
		}

		/// <summary>
		/// Caps the view at 60% of the screen's width and height. It does nothing until
		/// measurements, VisualParent and UIElement are all available, so a later call can still
		/// apply the caps.
		/// </summary>
		private void SetMaxSizeIfNeeded() {
			if (maxSizeIsSet)
				return;
			IUIMeasurements uiMeasurements = UIMeasurements;
			if (uiMeasurements == null || VisualParent == null || UIElement == null)
				return;
			double maxWidth = GetMaxWidthFromScreeen(uiMeasurements);
			double maxHeight = GetMaxHeightFromScreen(uiMeasurements);
			maxSizeIsSet = true;
			UIElement.MaxWidth = maxWidth;
			UIElement.MaxHeight = maxHeight;
		}

		void SetupHeader() {
			ShowHeader = Session != null && Session.Properties != null && Session.Properties.ShowHeader;
			ShowFilterText = ShowFilterText || Session != null && Session.Properties != null && Session.Properties.ShowFilterByDefault;
			RaisePropertiesChanged("HeaderText", "CustomHeader");
			SetupHeaderMode();
		}

		/// <summary>
		/// While loading with neither header nor filter box visible, progress is shown whatever
		/// ShowProgress says. Otherwise it follows ShowProgress.
		/// </summary>
		void SetShowLoadingProgress() {
			if (Loading) {
				if (!ShowHeader && !ShowFilterText)
					ShowLoadingProgress = true;
				else
					ShowLoadingProgress = ShowProgress;
			}
			else ShowLoadingProgress = false;
		}

		/// <summary>
		/// Source is the filtered list set by SetViewSource, so this compares against the first
		/// visible item. It returns false when there is no list of item view models.
		/// </summary>
		internal bool IsFirstItem(SmartTagMenuItemViewModel viewModel) {
			if (viewModel == null || collectionViewSource == null) return false;
			var source = collectionViewSource.Source as IEnumerable<SmartTagMenuItemViewModel>;
			if (source == null) return false;
			return source.FirstOrDefault() == viewModel;
		}

		internal bool IsLastItem(SmartTagMenuItemViewModel viewModel) {
			if (viewModel == null || collectionViewSource == null) return false;
			var source = collectionViewSource.Source as IEnumerable<SmartTagMenuItemViewModel>;
			if (source == null) return false;
			return source.LastOrDefault() == viewModel;
		}

		void SetupHeaderMode() {
			FrameworkElement view = UIElement;
			IUIMeasurements uiMeasurements = UIMeasurements;
			if (view == null || HeaderManipulationService == null || GridManipulationService == null) return;
			if (!ShowHeader || HeaderMode == HeaderMode.None || uiMeasurements == null) {
				HeaderManipulationService.ClearHeaderWidth();
				GridManipulationService.ClearGridColumnDefinitions();
				return;
			}
			double widthToSet = GetHeaderMinWidth();
			HeaderManipulationService.SetHeaderWidth(widthToSet);
		}

		/// <summary>
		/// Twice the measured header text. Example: a header "Go" is shorter than "Elements not
		/// found" (18 characters), so the longer fallback text is measured and its width doubled.
		/// </summary>
		double GetHeaderMinWidth() {
			string header = GetHeaderTextToMeasure();
			return UIMeasurements.GuessMaxWidth(new[] { header }, TextRunProperties) * 2;
		}

		HeaderMode HeaderMode {
			get { if (Session != null && Session.Properties != null) return Session.Properties.HeaderMode; else return HeaderMode.None; }
		}

		void SetFilteredActionsProvider() {
			if (Session == null || Session.Properties == null) return;
			Session.Properties.FilteredActionsProvider = this;
		}

		/// <summary>
		/// Defaults to true when there is no session or no properties.
		/// </summary>
		public bool ShowFilterPallete {
			get {
				if (Session == null || Session.Properties == null)
					return true;
				return Session.Properties.ShowFilterPallete;
			}
		}

		void StartFilterPallette() {
			if (FilterPallette == null)
				return;
			FilterPallette.Session = Session;
		}

		void OnFilterApplied() {
			try {
				var handler = FilterApplied;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		void Select(SmartTagMenuItemViewModel model) {
			SelectedItem = model;
		}

		void SelectFirstItem() {
			try {
				SelectItem(() =>collectionViewSource.SelectFirst());
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Marks the navigation service as handling a user selection while the view's current item
		/// moves, and clears the mark in finally. It then copies the view's current item into
		/// SelectedItem.
		/// </summary>
		void SelectItem(Action action) {
			if (collectionViewSource == null || collectionViewSource.View == null)
				return;
			if (ListBoxNavigationService != null)
				ListBoxNavigationService.SetUserSelectionInvoked(true);
			try {
				action();
				Select((SmartTagMenuItemViewModel)collectionViewSource.View.CurrentItem);
			}
			finally {
				if (ListBoxNavigationService != null)
					ListBoxNavigationService.SetUserSelectionInvoked(false);
			}
		}

		void SelectLastItem() {
			SelectItem(() => collectionViewSource.SelectLast());
		}

		/// <summary>
		/// Arrow keys pass ±1 and page keys pass ±10.
		/// </summary>
		void SelectRelativeItem(int relativeIndex) {
			SelectItem(() => collectionViewSource.SelectRelative(relativeIndex, true));
		}

		IEnumerable<ISuggestedAction> GetRecentItemsFromSession() {
			return(Session?.SuggestedActionsProvider as IHasRecentItems<ISuggestedAction>)?.RecentItems;
		}

		/// <summary>
		/// Recent items are offered only until the filter text first changes.
		/// </summary>
		public bool ShowRecentItems => (Session?.Properties?.ShowRecentItems == true) && !filterTextChanged;

		/// <summary>
		/// Prefers the session's recent items when enabled. If recent items are already showing,
		/// the model is left alone. An empty or missing recent list falls back to the session's
		/// suggested actions. A new model starts with every item counted as filtered.
		/// </summary>
		void SetModelFromSession() {
			if (Session == null) {
				currenModel = null;
				return;
			}
			IEnumerable<ISuggestedAction> actions = null;
			if (ShowRecentItems) {
				if(recentItemsShowed)
					return;
				actions = GetRecentItemsFromSession();
				if (actions != null && actions.Any())
					RecentItemsShowed = true;
			}
			if (actions == null || !actions.Any()) {
				actions = Session.SuggestedActions;
				RecentItemsShowed = false;
			}
			if (actions == null) {
				currenModel = null;
			}
			else
			{
				var useTreeViewLayout = this.UseTreeViewLayout;
				currenModel = new SearchModel(actions.Select(x => new SmartTagMenuItemViewModel(this, x, useTreeViewLayout)).ToList());
				currenModel.FilteredItems = currenModel.Items;
			}
		}

		/// <summary>
		/// Returns the provider's header text, or else HeaderText, whichever is set. It falls back
		/// to STR_ElementNotFoundText when that constant is longer or no header exists, so the
		/// measured width fits the empty-list message too.
		/// </summary>
		string GetHeaderTextToMeasure() {
			string result = Session?.Properties?.HeaderProvider?.GetHeaderText();
			if (string.IsNullOrEmpty(result))
				result = Session?.Properties?.HeaderText;
			if (!string.IsNullOrEmpty(result))
				result = STR_ElementNotFoundText.Length > result.Length ? STR_ElementNotFoundText : result;
			else
				result = STR_ElementNotFoundText;
			return result;
		}

		/// <summary>
		/// Finds the longest line among the default action for the current filter and the session's
		/// actions. A budget of 500 is shared: each action and each line examined costs one.
		/// Example: three two-line actions use 3 + 6 = 9 of the budget.
		/// </summary>
		int GetMaxCharCount() {
			int result = 0;
			int limit = 500;
			var actions = Session.SuggestedActions;
			var defaultAction = Session.GetDefaultAction(filterText);
			if (defaultAction != null)
				GetCharCountFromAction(ref result, ref limit, defaultAction);
			foreach (var action in actions) {
				limit--;
				if (limit < 0) return result;
				GetCharCountFromAction(ref result, ref limit, action);
			}
			return result;
		}

		/// <summary>
		/// A measure provider whose length exceeds the current maximum wins outright, and its
		/// display text is not scanned. Otherwise the display text is split on newlines and the
		/// longest line is kept.
		/// </summary>
		void GetCharCountFromAction(ref int charCount, ref int limit, ISuggestedAction action) {
			var measureProvider = action as ITextToMeasureProvider;
			if (measureProvider != null && measureProvider.TextToMeasureLength > charCount) {
				charCount = measureProvider.TextToMeasureLength;
				return;
			}
			if (action.DisplayText == null) return;
			var lines = action.DisplayText.Split('\n');
			if (lines != null && lines.Length > 0) {
				foreach (var line in lines) {
					int lenght = line.Length;
					if (lenght > charCount)
						charCount = lenght;
					limit--;
					if (limit < 0) return;
				}
			}
		}

		/// <summary>
		/// Runs once per session, since optimalSizeSet is set in finally even on failure. It
		/// returns early while the session is still collecting with no actions, and a later
		/// Recalculated can then size it. Width and height come from user-stored sizes when they
		/// are valid, or else from text measurement, capped at 60% of the screen.
		/// </summary>
		protected virtual void SetOptimalSize() {
			if (Session == null || recentItemsShowed)
				return;
			if (Session.CollectingItems && (Session.SuggestedActions == null || !Session.SuggestedActions.Any()))
				return;
			FrameworkElement view = UIElement;
			IUIMeasurements uiMeasurements = UIMeasurements;
			if (view == null || uiMeasurements == null || optimalSizeSet)
				return;
			try {
				maxSizeIsSet = true;
				double width = 0;
				double headerW = GetHeaderMinWidth();
				width = headerW;
				double maxWidth = GetMaxWidthFromScreeen(uiMeasurements);
				double userWidth = GetUserDefinedWidth(uiMeasurements);
				if (userWidth > 0 && maxWidth > 0 && userWidth <= maxWidth)
					width = Math.Max(userWidth, width);
				else {
					int maxCharCount = GetMaxCharCount();
					if (maxCharCount <= 0)
						maxCharCount = 1;
					List<string> measureStringSample = new List<string>();
					// A run of wide 'W' glyphs, as long as the longest display line, estimates the
					// widest row.
					measureStringSample.Add(new string('W', maxCharCount));
					width = uiMeasurements.GuessMaxWidth(measureStringSample, TextRunProperties);
					if (width < headerW)
						width = headerW;
				}
				// Clamped to the screen cap, then held at least 40. Min and max width are both set
				// to this value, so the width is fixed.
				width = Math.Min(width, maxWidth);
				if(width < 40)
				width = 40;
				double maxHigh = GetMaxHeightFromScreen(uiMeasurements);
				double height = maxHigh;
				double userHigh = GetUserDefinedHeight(uiMeasurements);
				if (userHigh > 0 && userHigh < maxHigh)
					height = userHigh;
				// Two item rows by default, one more each for the header and the filter box, and
				// one extra when both show. Example: with both showing, 2 + 1 + 1 = 4, which is
				// over 3, so the minimum is 5 item heights.
				int elementsCount = 2;
				if (ShowHeader)
					elementsCount++;
				if (ShowFilterText)
					elementsCount++;
				if (elementsCount > 3)
					elementsCount++;
				double minHigh = uiMeasurements.GetItemHeight(TextRunProperties) * elementsCount;
				postponedSetMinMaxSizeAction = () => {
					try {
						view.MinWidth = width;
						view.MaxWidth = width;
						view.MaxHeight = height;
						view.MinHeight = minHigh;
					}
					catch (Exception ex) {
						Log.SendException(ex);
					}
				};
				SetMinMaxSizeIfNeeded();
				// Reads the view's current minimums. These are the new values only if the
				// postponed action ran just above.
				IMinimumResizePropertiesOwner resizableView = view as IMinimumResizePropertiesOwner;
				if (resizableView != null) {
					resizableView.MinimumHeight = view.MinHeight;
					resizableView.MinimumWidth = view.MinWidth;
					resizableView.MaximumHeight = maxHigh;
					resizableView.MaximumWidth = maxWidth;
				}
			}
			finally {
				optimalSizeSet = true;
			}
		}

		double GetMaxHeightFromScreen(IUIMeasurements uiMeasurements) {
			return uiMeasurements.GetScreenHeight(VisualParent) * 0.6;
		}

		double GetMaxWidthFromScreeen(IUIMeasurements uiMeasurements) {
			return uiMeasurements.GetScreenWidth(VisualParent) * 0.6;
		}

		/// <summary>
		/// Checked again inside the lock, so concurrent callers run the postponed action at most
		/// once.
		/// </summary>
		private void SetMinMaxSizeIfNeeded() {
			if (postponedSetMinMaxSizeAction == null)
				return;
			if (characterTyped && !showLoadingProgress) {
				lock (this) {
					if (postponedSetMinMaxSizeAction == null)
						return;
					postponedSetMinMaxSizeAction();
					postponedSetMinMaxSizeAction = null;
				}
			}
		}

		/// <summary>
		/// A stored size is used only when the session asks for it. The −1 sentinel fails the
		/// callers' greater-than-zero checks.
		/// </summary>
		double GetUserDefinedHeight(IUIMeasurements uiMeasurements) {
			if (StoreUserDefinedUISize)
				return uiMeasurements.GetUserDefinedHeight();
			return -1;
		}

		double GetUserDefinedWidth(IUIMeasurements uiMeasurements) {
			if (StoreUserDefinedUISize)
				return uiMeasurements.GetUserDefinedWidth();
			return -1;
		}

		/// <summary>
		/// Keeps the model's own selection if it has one, or else selects the first visible item.
		/// </summary>
		void SetViewFromModel() {
			SetViewSource();
			if (currenModel != null && currenModel.SelectedItem != null)
				Select(currenModel.SelectedItem as SmartTagMenuItemViewModel);
			else
				SelectFirstItem();
		}

		/// <summary>
		/// The source is swapped first, so the pin button, loading state and empty check all see
		/// the new filtered list.
		/// </summary>
		void SetViewSource() {
			try {
				if (collectionViewSource == null)
					return;
				collectionViewSource.Source = GetFilteredItems();
				RaisePropertyChanged(nameof(View));
				UpdatePinButton();
				UpdateLoadingState();
				CheckIfViewIsEmpty();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		void ShowFilterTextBox() {
			try {
				if (showFilterText)
					return;
				ShowFilterText = true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Hands the header text and the currently filtered actions to the provider, then closes
		/// the menu.
		/// </summary>
		void PinResult() {
			var actionProvider = session?.SuggestedActionsProvider;
			if (actionProvider == null)
				return;
			string headerText = session.Properties?.HeaderProvider?.GetHeaderText();
			IEnumerable<ISuggestedAction> actions = GetFilteredActions();
			actionProvider.PinResult(headerText, actions);
			Cancel();
		}

		void UnHookCommands() {
			var factory = this.GetService<ISmartTagCommandFactory>();
			if (factory != null) {
				factory.ExecuteKeyboardCommand -= ehExecuteKeyboardCommand;
				factory.RedirectKeyPressedHandler -= ehRedirectKeyPressedHandler;
			}
		}

		void UnHookMouseEvents() {
			IMouseEventsProvider mouseEventsProvider = this.GetService<IMouseEventsProvider>();
			if (mouseEventsProvider != null)
				mouseEventsProvider.PreprocessMouseWheel -= ehPreprocessMouseWheel;
		}

		/// <summary>
		/// Filtering is cancelled first so a pending run cannot write to the view after detaching.
		/// The model's item arrays are emptied before it is dropped.
		/// </summary>
		void UnHookSession() {
			CancelFiltering();
			if (Session != null) {
				Session.Dismissed -= ehDismissed;
				Session.Recalculated -= ehRecalculated;
			}
			if (collectionViewSource != null) {
				collectionViewSource.Source = null;
				RaisePropertyChanged(nameof(View));
			}
			if (currenModel != null) {
				currenModel.FilteredItems = ImmutableArray<ISearchItem>.Empty;
				currenModel.Items = ImmutableArray<ISearchItem>.Empty;
				currenModel = null;
			}
		}

		/// <summary>
		/// eventsHooked is cleared in finally so a later HookEvents subscribes again even if
		/// unhooking threw.
		/// </summary>
		public void UnHookEvents() {
			try { 
				UnHookMouseEvents();
				UnHookCommands();
			}
			finally {
				eventsHooked = false;
			}
		}

		/// <summary>
		/// The flag is set in finally, so even a failed attempt is not retried. This prevents
		/// double subscription.
		/// </summary>
		public void HookEvents() {
			if (eventsHooked)
				return;
			try {
				HookMouseEvents();
				HookCommands();
			}
			finally {
				eventsHooked = true;
			}
		}

		/// <summary>
		/// Runs on a thread-pool task and reads currenModel and filterText when it runs, not when
		/// it was started. When FilterNeeded returns false, the current model comes back unchanged.
		/// </summary>
		protected virtual Task<SearchModel> Filter(CancellationToken cancellationToken) {
			return Task.Factory.StartNew(() => {
				return FilterNeeded(currenModel) ? new SmartTagSearcher(filterText, new SearchContext(filterText, cancellationToken)).PerformSearch(currenModel, GetActiveSearchRules(), GetSortingRules()) : currenModel;
			});
		}

		private ISortingRule[] GetSortingRules()
		{
			ISmartTagSession session = Session;
			if (session == null)
				return null;
			ISessionProperties properties = session.Properties;
			if (properties == null)
				return null;
			IEnumerable<ISortingRule> sortingRules = properties.SortingRules;
			return sortingRules == null ? null : sortingRules.ToArray();
		}

		ISearchRule[] GetActiveSearchRules() {
			List<ISearchRule> result = new List<ISearchRule>();
			// The default rule always comes first, followed by any rules the pallette has switched
			// on.
			result.Add(new DefaultSearchRule { WordSpansFactoryProvider = wordSpansFactoryProvider });
			if (FilterPallette != null)
				result.AddRange(FilterPallette.GetActiveSearchRules());
			return result.ToArray();
		}

		internal void CancelFiltering() {
			if (filterCancellationTokenSource != null) {
				filterCancellationTokenSource.Cancel();
				filterCancellationTokenSource = null;
			}
		}

		internal ITextBoxManipulationService TextBoxManipulationService => this.GetService<ITextBoxManipulationService>();

		/// <summary>
		/// Forwards raw key presses to the filter text box, except while the pallette has focus.
		/// </summary>
		void ehRedirectKeyPressedHandler(object sender, KeyPressedEventArgs ea) {
			try {
				if (FilterPallette != null && FilterPallette.IsActive)
					return;
				DocumentViewRedirectService?.Redirect(ea);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Precedence: an active pallette takes every command, then a focused search box takes
		/// typing and paste, then the selected item, then commit, typing, paste and finally
		/// navigation.
		/// </summary>
		internal bool ExecuteKeyboardCommand(KeyboardCommand command, string typedString) {
			if (FilterPallette != null && FilterPallette.IsActive)
				return FilterPallette.ExecuteKeyboardCommand(command);
			if (DocumentViewRedirectService != null && DocumentViewRedirectService.IsFocused) {
				if (CommandExecutedBySearchTextBox(command, typedString))
					return true;
			}
			if (CommandExecutedBySelectedItem(command, typedString))
				return true;
			if (command == KeyboardCommand.Commit)
				return HandleCommit();
			if (command == KeyboardCommand.CharTyped)
				return HandleCharTyped(typedString);
			if (command == KeyboardCommand.EditorPaste)
				return HandleEditorPaste(typedString);
			return ExecuteNavigationCommand(command);
		}

		bool CommandExecutedBySearchTextBox(KeyboardCommand command, string typedString) {
			if (command == KeyboardCommand.CharTyped)
				return HandleCharTyped(typedString);
			if (command == KeyboardCommand.EditorPaste)
				return HandleEditorPaste(typedString);
			return false;
		}

		bool HandleEditorPaste(string typedString) {
			if (string.IsNullOrEmpty(typedString))
				return false;
			if (DocumentViewRedirectService != null)
				DocumentViewRedirectService.HandleEditorPaste();
			else
				FilterText = typedString;
			ShowFilterTextBox();
			return true;
		}

		bool AllowWhiteSpacesInFilter {
			get {
				ISmartTagSession session = Session;
				if (session == null) return false;
				if(session.Properties?.AllowWhiteSpacesInFilter == true)
					return true;
				return false;
			}
		}

		/// <summary>
		/// A single space is refused unless the session allows white space, so it falls through to
		/// other handling. Without a redirect service, the character is appended to FilterText
		/// directly.
		/// </summary>
		bool HandleCharTyped(string typedString) {
			if (string.IsNullOrEmpty(typedString))
				return false;
			if (!AllowWhiteSpacesInFilter && typedString == " ")
				return false;
			ShowFilterTextBox();
			if(DocumentViewRedirectService != null)
				DocumentViewRedirectService.HandleCharTyped(typedString);
			else 
				FilterText = (FilterText ?? "") + typedString;
			return true;
		}

		/// <summary>
		/// Tree navigation takes precedence over list selection. Left and Right are handled only in
		/// tree layout. Anything unhandled returns false for the caller to deal with.
		/// </summary>
		internal bool ExecuteNavigationCommand(KeyboardCommand command) {
			switch (command) {
				case KeyboardCommand.Up:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.HandleUp();
					else
						SelectRelativeItem(-1);
					return true;
				case KeyboardCommand.PageUp:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.HandlePageUp();
					else
						SelectRelativeItem(-10);
					return true;
				case KeyboardCommand.Down:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.HandleDown();
					else
						SelectRelativeItem(1);
					return true;
				case KeyboardCommand.PageDown:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.HandlePageDown();
					else
						SelectRelativeItem(10);
					return true;
				case KeyboardCommand.Home:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.Home();
					else
						SelectFirstItem();
					return true;
				case KeyboardCommand.End:
					if (TreeViewNavigationService != null)
						TreeViewNavigationService.End();
					else
						SelectLastItem();
					return true;
				case KeyboardCommand.Left:
					if (TreeViewNavigationService != null)
						return TreeViewNavigationService.HandleLeft();
					break;
				case KeyboardCommand.Right:
					if (TreeViewNavigationService != null)
						return TreeViewNavigationService.HandleRight();
					break;
			}
			return false;
		}

		internal CollectionViewSource CollectionViewSource => collectionViewSource;

		internal SearchModel CurrentSearchModel => currenModel;

		internal IEnumerable<SmartTagMenuItemViewModel> Items => View?.SourceCollection as IEnumerable<SmartTagMenuItemViewModel>;

		internal IUIMeasurements UIMeasurements => this.GetService<IUIMeasurements>();

		/// <summary>
		/// An open submenu gets the wheel first. The list handles it only if the submenu did not.
		/// </summary>
		public void PreprocessMouseWheel(IRMouseWheelEventArgs e) {
			if (ListBoxNavigationService == null)
				return;
			if (ListBoxNavigationService.IsSubmenuOpen && SelectedItem != null)
				SelectedItem.PreprocessMouseWheel(e);
			if (!e.Handled && ListBoxNavigationService.PreprocessMouseWheel(e.Delta))
				e.Handled = true;
		}

		public ICommand CancelCommand { get; set; }

		public string FilterText {
			get { return filterText; }
			set { SetProperty(ref filterText, value, () => FilterText, OnFilterTextChanged); }
		}

		public string HeaderText => Session?.Properties?.HeaderText;
		public FrameworkElement CustomHeader => Session?.Properties?.HeaderProvider?.CreateHeader(PresenterPropertiesProvider);
		public IListBoxNavigationService ListBoxNavigationService => this.GetService<IListBoxNavigationService>();
		public ITreeViewNavigationService TreeViewNavigationService => this.GetService<ITreeViewNavigationService>();

		/// <summary>
		/// Besides the Loading change, the setter recomputes ShowLoadingProgress as Loading and
		/// ShowProgress. Unlike SetShowLoadingProgress, it does not force progress on when no
		/// header or filter box is showing.
		/// </summary>
		public bool Loading {
			get { return loading; }
			set {
				SetProperty(ref loading, value, () => Loading, OnLoadingChanged);
				UpdateShowLoadingProgress();
			}
		}
		void UpdateShowLoadingProgress() {
			ShowLoadingProgress = Loading && ShowProgress;
		}

		void OnLoadingChanged() {
			CheckIfViewIsEmpty();
		}

		public SmartTagMenuItemViewModel SelectedItem {
			get { return selectedItem; }
			set { SetProperty(ref selectedItem, value, () => SelectedItem); }
		}

		/// <summary>
		/// The session's FilteredActionsProvider is this instance, set in
		/// SetFilteredActionsProvider. The button appears only when pinning is supported, a
		/// character has been typed and at least one filtered action exists.
		/// </summary>
		void UpdatePinButton() {
			bool result = session != null && session.SuggestedActionsProvider != null && session.SuggestedActionsProvider.CanPinResult;
			if (result) {
				var actions = session?.Properties?.FilteredActionsProvider?.GetFilteredActions();
				result = CharacterTyped && actions != null && actions.Any();
			}
			ShowPinResultButton = result;
		}

		void SetPinResultButtonState() {
			UpdatePinButton();
			var bindings = this.GetService<IShortcutsServices>()?.GetBindings("Pin SmartTag Session");
			// Shows the first bound key name in parentheses. With no binding, the parentheses are
			// empty.
			PinResultButtonHint = "Display data in a separate window.(" + bindings?.FirstOrDefault()?.KeyName + ")";
		}

		internal void UIClosed() {
			UnHookSession();
		}

		/// <summary>
		/// Assigning the same session does nothing. Otherwise the old session is unhooked before
		/// the new one is stored and hooked.
		/// </summary>
		public ISmartTagSession Session {
			get { return session; }
			set {
				if (session == value)
					return;
				UnHookSession();
				session = value;
				HookSession();
			}
		}

		public bool ShowFilterText {
			get { return showFilterText; }
			set { SetProperty(ref showFilterText, value, nameof(ShowFilterText)); }
		}

		public bool ShowPinResultButton {
			get { return showPinResultButton; }
			set { SetProperty(ref showPinResultButton, value, () => ShowPinResultButton); }
		}

		public string PinResultButtonHint {
			get { return pinResultButtonHint; }
			set { SetProperty(ref pinResultButtonHint, value, () => PinResultButtonHint); }
		}

		public ICommand PinResultCommand { get; private set; }

		public bool ShowHeader {
			get { return showHeader; }
			set { SetProperty(ref showHeader, value, nameof(ShowHeader)); }
		}

		internal bool StoreUserDefinedUISize {
			get { return Session != null && Session.Properties != null && Session.Properties.StoreUserDefinedUISize; }
		}

		public ICollectionView View {
			get { 
				if (collectionViewSource != null)
					return collectionViewSource.View;
				return null;
			}
		}

		public bool ViewIsEmpty {
			get { return viewIsEmpty; }
			set { SetProperty(ref viewIsEmpty, value, () => ViewIsEmpty); }
		}

		public bool ShowProgress {
			get {
				if (Session == null || Session.Properties == null)
					return true;
				return Session.Properties.ShowProgress;
			}
		}

		public bool ShowLoadingProgress {
			get { return showLoadingProgress; }
			set { SetProperty(ref showLoadingProgress, value, nameof(ShowLoadingProgress), () => {
				OnShowLoadingProgressChanged();
				RaisePropertyChanged(nameof(IsListBorderVisible));
			}); }
		}

		/// <summary>
		/// Progress hides the header, and the end of progress restores it from the session. The
		/// filter box is then shown by default unless it is already showing or progress is still
		/// visible.
		/// </summary>
		void OnShowLoadingProgressChanged() {
			if (ShowLoadingProgress)
				ShowHeader = false;
			else
				ShowHeader = Session != null && Session.Properties != null && Session.Properties.ShowHeader;
			SetMinMaxSizeIfNeeded();
			if (ShowFilterText)
				return;
			if (ShowLoadingProgress)
				return;
			ShowFilterText = Session != null && Session.Properties != null && Session.Properties.ShowFilterByDefault;
		}

		public bool WaitForFirstCharacterTyped {
			get {
				return Session != null && Session.Properties != null && Session.Properties.WaitForFirstCharacterTyped;
			}
		}

		public Visual VisualParent { get; set; }

		public FilterPalletteViewModel FilterPallette {
			get { return filterPallette; }
			set { SetProperty(ref filterPallette, value, nameof(FilterPallette)); }
		}

		public bool CharacterTyped {
			get { return characterTyped; }
			set { SetProperty(ref characterTyped, value, nameof(CharacterTyped), OnCharacterTypedChanged); }
		}

		/// <summary>
		/// Pallette visibility only ever turns on here: once visible, it stays visible.
		/// </summary>
		void OnCharacterTypedChanged() {
			SetMinMaxSizeIfNeeded();
			IsFilterPalletteVisible = isFilterPalletteVisible || CharacterTyped && ShowFilterPallete;
			UpdatePinButton();
			RaisePropertiesChanged(nameof(IsItemsPresenterVisible));
		}

		public bool FilterTextChanged {
			get { return filterTextChanged; }
			set { SetProperty(ref filterTextChanged, value, nameof(FilterTextChanged), () => { RaisePropertyChanged(nameof(IsListBorderVisible)); }); }
		}

		internal FrameworkElement UIElement { get; set; }

		public ICommand SizeChangedCommand { get; set; }

		/// <summary>
		/// Once a presenter-properties provider is registered, the highlight brush resource is
		/// merged into the view's resources.
		/// </summary>
		protected override void OnServiceRegistered(object service) {
			if(service is IPresenterPropertiesProvider && UIElement != null && UIElement.Resources != null) {
				try {
					var rd = new ResourceDictionary { { "Brushes.HighlightBrush", Brushes.SelectedItemBackgroundBrush } };
					UIElement.Resources.MergedDictionaries.Add(rd);
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}
			base.OnServiceRegistered(service);
		}

		/// <summary>
		/// Records the view's actual size only when the session stores user-defined sizes.
		/// </summary>
		void OnSizeChanged(FrameworkElement element) {
			try {
				if (!StoreUserDefinedUISize)
					return;
				var uiMeasurements = UIMeasurements;
				if (uiMeasurements != null && element != null)
					uiMeasurements.SetLastUserDefinedSize(element.ActualWidth, element.ActualHeight);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Projects the filtered item view models back to their suggested actions, or returns null
		/// when there is no filtered list.
		/// </summary>
		public IEnumerable<ISuggestedAction> GetFilteredActions() {
			var items = GetFilteredItems();
			if(items == null) return null;
			return items.Select(x => x.SuggestedAction).ToList();
		}

		public IHeaderManipulationService HeaderManipulationService => this.GetService<IHeaderManipulationService>();

		public IGridManipulationService GridManipulationService => this.GetService<IGridManipulationService>();

		public bool IsFilterPalletteVisible {
			get { return isFilterPalletteVisible; }
			set { SetProperty(ref isFilterPalletteVisible, value, nameof(IsFilterPalletteVisible)); }
		}

		public bool UseTreeViewLayout {
			get {
				return Session?.Properties?.UseTreeViewLayout == true;
			}
		}

		public bool IsItemsPresenterVisible => CharacterTyped || recentItemsShowed;

		/// <summary>
		/// Shows the list border after a filter edit once loading progress is gone, or whenever
		/// recent items are showing.
		/// </summary>
		public bool IsListBorderVisible => (FilterTextChanged && !ShowLoadingProgress) || recentItemsShowed;

		public bool RecentItemsShowed {
			get {
				return recentItemsShowed;
			}
			set {
				if(recentItemsShowed == value)
					return;
				recentItemsShowed = value;
				RaisePropertiesChanged(nameof(RecentItemsShowed), nameof(IsItemsPresenterVisible), nameof(IsListBorderVisible));
			}
		}

		#region IViewMinMaxBoundsProvider
		/// <summary>
		/// These members forward to UIElement without a null check. IsViewUndefined lets callers
		/// test for a missing view before touching them.
		/// </summary>
		double IViewMinMaxBoundsProvider.MinWidth {
			get { return UIElement.MinWidth; }
			set { UIElement.MinWidth = value; }
		}
		double IViewMinMaxBoundsProvider.MaxWidth {
			get { return UIElement.MaxWidth; }
			set { UIElement.MaxWidth = value; }
		}
		double IViewMinMaxBoundsProvider.MaxHeight {
			get { return UIElement.MaxHeight; }
			set { UIElement.MaxHeight = value; }
		}
		double IViewMinMaxBoundsProvider.MinHeight {
			get { return UIElement.MinHeight; }
			set { UIElement.MinHeight = value; }
		}
		bool IViewMinMaxBoundsProvider.IsViewUndefined {
			get { return UIElement == null; }
		}
		#endregion   
	}
}
