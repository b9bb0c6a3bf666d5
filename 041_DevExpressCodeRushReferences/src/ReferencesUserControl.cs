/*
 * Hosts a references search window as a WPF user control. Start creates a SessionsViewModel,
 * subscribes to its events, makes it the DataContext, loads stored options and copies them into
 * the toolbar's check buttons. Stop cancels and clears the sessions, detaches the started, ready
 * and cancelled handlers and saves the options back. Toolbar handlers are attached on the first
 * Loaded event; the scope and alignment buttons write their state into the shared options and the
 * active session, while innerChange stops code-driven IsChecked changes from echoing back. Session
 * events drive the status text, progress bar, Cancel button and toolbar enablement through the
 * dispatcher.
 */
using ADEVExpress = global::DevExpress;
using ADevcrEngineReferences = global::DevExpress.CodeRush.References;
using ADevcrEngineReferencesOptions = global::DevExpress.CodeRush.References.Options;
using ADevcrEngineReferencesUIView = global::DevExpress.CodeRush.References.UI.ViewModels;
using ADevcrFoundationReferencesView = global::DevExpress.CodeRush.Foundation.References.ViewModels;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Controls;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Foundation.References;
using ADevcrWpf = global::DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.References.Options;

namespace DevExpress.CodeRush.References {
	/// <summary>
	/// Interaction logic for ReferencesUserControl.xaml
	/// </summary>
	public partial class ReferencesUserControl : UserControl {
		/// <summary>
		/// Assigned only by Start and null until then; while it is null, NavigateToCode does
		/// nothing.
		/// </summary>
		public IDocumentManager Info { get; private set; }
		/// <summary>
		/// Registered without property metadata, so each of these three properties defaults to null
		/// and has no change callback.
		/// </summary>
		public static DependencyProperty PreviewSpansProperty = DependencyProperty.Register("PreviewSpans", typeof(IEnumerable<ADevcrWpf::Span>), typeof(ReferencesUserControl));
		public static DependencyProperty PreviewDataProperty = DependencyProperty.Register("PreviewData", typeof(global::DevExpress.CodeAnalysis.UI.CodeView.ISyntaxData), typeof(ReferencesUserControl));
		public static DependencyProperty FilterTextProperty = DependencyProperty.Register("FilterText", typeof(String), typeof(ReferencesUserControl));
		/// <summary>
		/// Set while code copies option values into the check buttons, so the CheckedChanged
		/// handlers ignore the events this raises instead of writing the same values back.
		/// </summary>
		private bool innerChange = false;
		/// <summary>
		/// Loaded in Start and saved in Stop; between those calls the toolbar handlers update it in
		/// place, and it is null before Start.
		/// </summary>
		private ADevcrEngineReferencesOptions::ReferencesControlOptions options;
		public ADevcrEngineReferencesOptions::ReferencesControlOptions Options {
			get { return options; }
		}
		public bool HasLocations {
			get {
				// Any null link in this chain (wrong DataContext type, no active session, no
				// model) gives false rather than throwing.
				var viewModel = (DataContext as ADevcrEngineReferencesUIView::SessionsViewModel)?.ActiveSession?.Model?.FilteringModel;
				return viewModel != null && viewModel.Symbols.Any();
			}
		}
		public ReferencesUserControl() {
			InitializeComponent();
			Loaded += ehLoaded;
		}
		void CancelActiveSearch() {
			// Does nothing when the DataContext is not a SessionsViewModel.
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			model?.CancelActiveSession();
		}
		
		void StartSearching(string message) {
			// Runs synchronously on the control's dispatcher, so session event handlers can call
			// it from whichever thread raises the event.
			Dispatcher.Invoke(() => {
				tbState.Text = message;
				tbState.Visibility = Visibility.Visible;
				progressBar.Visibility = Visibility.Visible;
				btnCancel.Visibility = Visibility.Visible;
				DisableButtons();
			});
		}
		void FinishSearching(string message) {
			Dispatcher.Invoke(() => {
				tbState.Text = message;
				tbState.Visibility = Visibility.Visible;
				// Hidden rather than Collapsed, so the toolbar layout does not shift when a search
				// ends.
				progressBar.Visibility = Visibility.Hidden;
				btnCancel.Visibility = Visibility.Hidden;
				EnableButtons();
			});
		}
		void SetStateText(string message) {
			// Changes only the status text; the progress bar, Cancel button and toolbar enablement
			// keep their current state.
			Dispatcher.Invoke(() => {
				tbState.Text = message;
				tbState.Visibility = Visibility.Visible;
			});
		}
		/// <summary>
		/// Toggles all eleven toolbar items except Cancel. It touches controls directly, so it must
		/// run on the UI thread, as it does inside the Invoke calls of StartSearching and
		/// FinishSearching.
		/// </summary>
		void SetButtonsState(bool isEnabled) {
			btnRefresh.IsEnabled = isEnabled;
			btnNewSearch.IsEnabled = isEnabled;
			btnShowProject.IsEnabled = isEnabled;
			btnShowFile.IsEnabled = isEnabled;
			btnShowFolder.IsEnabled = isEnabled;
			btnShowNamespace.IsEnabled = isEnabled;
			btnShowClass.IsEnabled = isEnabled;
			btnShowMember.IsEnabled = isEnabled;
			btnAlignRight.IsEnabled = isEnabled;
			btnAlignBottom.IsEnabled = isEnabled;
			btnAlignStretch.IsEnabled = isEnabled;
		}
		void EnableButtons() {
			SetButtonsState(true);
		}
		void DisableButtons() {
			SetButtonsState(false);
		}
		void NavigateToCode(ADevcrFoundationReferencesView::ILocationViewModel location, bool activateWindow) {
			if(Info == null || location == null)
				return;
			Info.NavigateToLocation(location, activateWindow);
		}
		void ControlsToFilterOptions() {
			if(options == null)
				return;
			// An indeterminate button (IsChecked null) counts as unchecked.
			options.Sessions.ScopeFilter.ShowProject = btnShowProject.IsChecked.HasValue ? btnShowProject.IsChecked.Value : false;
			options.Sessions.ScopeFilter.ShowFile = btnShowFile.IsChecked.HasValue ? btnShowFile.IsChecked.Value : false;
			options.Sessions.ScopeFilter.ShowFolder = btnShowFolder.IsChecked.HasValue ? btnShowFolder.IsChecked.Value : false;
			options.Sessions.ScopeFilter.ShowNamespace = btnShowNamespace.IsChecked.HasValue ? btnShowNamespace.IsChecked.Value : false;
			options.Sessions.ScopeFilter.ShowClass = btnShowClass.IsChecked.HasValue ? btnShowClass.IsChecked.Value : false;
			options.Sessions.ScopeFilter.ShowMember = btnShowMember.IsChecked.HasValue ? btnShowMember.IsChecked.Value : false;
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model?.ActiveSession != null)
				model.ActiveSession.Model.ScopeFilter = options.Sessions.ScopeFilter.ToFilter();
		}
		/// <summary>
		/// Setting IsChecked raises CheckedChanged, so callers set innerChange around this to keep
		/// the handlers from writing back.
		/// </summary>
		void FilterOptionsToControls(ADevcrFoundationReferencesView::ScopeFilterOptions options) {
			if(options == null)
				return;
			btnShowProject.IsChecked = options.ShowProject;
			btnShowFile.IsChecked = options.ShowFile;
			btnShowFolder.IsChecked = options.ShowFolder;
			btnShowNamespace.IsChecked = options.ShowNamespace;
			btnShowClass.IsChecked = options.ShowClass;
			btnShowMember.IsChecked = options.ShowMember;
		}
		/// <summary>
		/// A null filter leaves the scope buttons as they are, but the pattern is still written
		/// into the search box.
		/// </summary>
		void FilterOptionsToControls(ADevcrFoundationReferencesView::ScopeFilter filter, string pattern) {
			if(filter != null) {
				btnShowProject.IsChecked = filter.ShowProjectNodes;
				btnShowFile.IsChecked = filter.ShowFileNodes;
				btnShowFolder.IsChecked = filter.ShowFolderNodes;
				btnShowNamespace.IsChecked = filter.ShowNamespaceNodes;
				btnShowClass.IsChecked = filter.ShowClassNodes;
				btnShowMember.IsChecked = filter.ShowMemberNodes;
			}
			// The search box is found by type as the first SearchTextBox among the visual
			// children; without one, the pattern is dropped.
			var editor = LayoutTreeHelper.GetVisualChildren(this).OfType<SearchTextBox>().FirstOrDefault();
			if(editor != null) editor.Text = pattern;
		}
		ADevcrFoundationReferencesView::PreviewAlignment GetCodePreviewAlignmentFromControls() {
			var alignment = ADevcrFoundationReferencesView::PreviewAlignment.None;
			// Bottom wins when both Bottom and Right are checked; with neither checked the result
			// is None, the value that PreviewOptionsToControls maps to the stretch button.
			if(btnAlignBottom.IsChecked.HasValue && btnAlignBottom.IsChecked.Value)
				alignment = ADevcrFoundationReferencesView::PreviewAlignment.Bottom;
			else if(btnAlignRight.IsChecked.HasValue && btnAlignRight.IsChecked.Value)
				alignment = ADevcrFoundationReferencesView::PreviewAlignment.Right;
			return alignment;
		}
		void ControlsToPreviewAlignmentOptions() {
			var alignment = GetCodePreviewAlignmentFromControls();
			// The alignment is stored in the options so it is saved by Stop, then applied to the
			// active session, if any, so the preview moves at once.
			options.Sessions.Preview.PreviewAlignment = alignment;
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model?.ActiveSession != null)
				model?.ActiveSession.ChangePreviewAlignment(alignment);
		}
		void PreviewOptionsToControls(ADevcrFoundationReferencesView::PreviewOptions options) {
			if(options == null)
				return;
			// Only the button matching the alignment is set to checked; the other two keep their
			// state, and any other enum value changes nothing.
			switch(options.PreviewAlignment) {
				case DevExpress.CodeRush.Foundation.References.ViewModels.PreviewAlignment.None:
					btnAlignStretch.IsChecked = true;
					break;
				case DevExpress.CodeRush.Foundation.References.ViewModels.PreviewAlignment.Bottom:
					btnAlignBottom.IsChecked = true;
					break;
				case DevExpress.CodeRush.Foundation.References.ViewModels.PreviewAlignment.Right:
					btnAlignRight.IsChecked = true;
					break;
			}
		}
		void OptionsToControls(SessionsOptions options) {
			if(options == null)
				return;
			// The finally block resets the flag even if copying throws, so the toolbar handlers
			// are never left disabled.
			innerChange = true;
			try {
				FilterOptionsToControls(options.ScopeFilter);
				PreviewOptionsToControls(options.Preview);
			}
			finally {
				innerChange = false;
			}
		}
		void OptionsToControls(ADevcrEngineReferencesUIView::SessionViewModel session) {
			if(session == null)
				return;
			innerChange = true;
			try {
				// Reflects a session's live filter, search pattern and preview layout rather than
				// the stored defaults.
				var filteringModel = session?.Model?.FilteringModel;
				FilterOptionsToControls(filteringModel?.ScopeFilter, filteringModel?.Pattern);
				PreviewOptionsToControls(session.PreviewOptions);
				var locations = session.GetLocations();
				// For example, 12 locations give "12 items", and a null sequence gives "0 items".
				SetStateText($"{locations?.Count() ?? 0} items");
			}
			finally {
				innerChange = false;
			}
		}
		/// <summary>
		/// Refresh and New Search use ItemClick; the six scope buttons share one CheckedChanged
		/// handler and the three alignment buttons share another.
		/// </summary>
		void HookEvents() {
			btnRefresh.ItemClick += ehBtnRefreshClick;
			btnNewSearch.ItemClick += ehBtnNewSearchClick;
			btnShowProject.CheckedChanged += ehBtnScopeFileChecked;
			btnShowFile.CheckedChanged += ehBtnScopeFileChecked;
			btnShowFolder.CheckedChanged += ehBtnScopeFileChecked;
			btnShowNamespace.CheckedChanged += ehBtnScopeFileChecked;
			btnShowClass.CheckedChanged += ehBtnScopeFileChecked;
			btnShowMember.CheckedChanged += ehBtnScopeFileChecked;
			btnAlignStretch.CheckedChanged += ehBtnAlignClick;
			btnAlignRight.CheckedChanged += ehBtnAlignClick;
			btnAlignBottom.CheckedChanged += ehBtnAlignClick;
			btnCancel.Click += ehClick;
		}

		void ehLoaded(object sender, RoutedEventArgs e) {
			// Detaching first means a later Loaded, such as after the control is re-added to a
			// visual tree, does not attach the toolbar handlers a second time.
			Loaded -= ehLoaded;
			HookEvents();
		}

		void ehClick(object sender, RoutedEventArgs e) {
			// Exceptions are logged rather than rethrown, so a failed cancel does not escape the
			// UI event handler.
			try {
				CancelActiveSearch();
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehBtnRefreshClick(object sender, ItemClickEventArgs e) {
			try {
				SearchReferences(false);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehBtnNewSearchClick(object sender, ItemClickEventArgs e) {
			try {
				SearchReferences(true);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehBtnAlignClick(object sender, ItemClickEventArgs e) {
			if(innerChange)
				return;
			// Holds innerChange while applying, so CheckedChanged events raised during the update
			// are ignored instead of re-entering this handler.
			innerChange = true;
			try {
				ControlsToPreviewAlignmentOptions();
			} catch(Exception ex) {
				Log.SendException(ex);
			} finally {
				innerChange = false;
			}
		}
		/// <summary>
		/// Unlike the alignment handler, this one does not set innerChange itself.
		/// </summary>
		void ehBtnScopeFileChecked(object sender, ItemClickEventArgs e) {
			if(innerChange)
				return;
			try {
				ControlsToFilterOptions();
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehSessionsPropertyChanged(object sender, PropertyChangedEventArgs e) {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			// Only a change to the Options property refreshes the controls; other property changes
			// are ignored.
			if(model != null && e.PropertyName == "Options")
				OptionsToControls(model.Options);
		}
		void ehSessionReady(object sender, ADevcrEngineReferencesUIView::SessionEventArgs e) {
			var session = e.Session;
			// If any link is null, count is null and interpolates as an empty string, so the text
			// reads " items"; with 5 locations it reads "5 items".
			int? count = session?.Model?.Locations?.Count();
			FinishSearching($"{count} items");
		}
		void ehSessionStarted(object sender, ADevcrEngineReferencesUIView::SessionEventArgs e) {
			StartSearching("Searching...");
		}
		void ehSessionCancelled(object sender, ADevcrEngineReferencesUIView::SessionEventArgs e) {
			FinishSearching("Cancelled");
		}
		void ehActiveSessionChanged(object sender, EventArgs e) {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			// A null ActiveSession makes OptionsToControls return without changing anything.
			if(model != null)
				OptionsToControls(model?.ActiveSession);
		}
		void ehLocationNavigationRequested(object sender, ADevcrEngineReferencesUIView::LocationEventArgs e) {
			// Passes true so the code window is activated, unlike previous/next navigation, which
			// passes false.
			NavigateToCode(e.Location, true);
		}
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			// Any Visibility change, whether showing or hiding, clears all sessions.
			if(ReferenceEquals(e.Property, Control.VisibilityProperty))
				Clear();
			base.OnPropertyChanged(e);
		}
		public void Start(IDocumentManager info) {
			Info = info;
			// Handlers are attached before the model becomes the DataContext and before its
			// Options are set, so no notification from that setup is missed.
			ADevcrEngineReferencesUIView::SessionsViewModel model = new ADevcrEngineReferencesUIView::SessionsViewModel(Info);
			model.PropertyChanged += ehSessionsPropertyChanged;
			model.SessionStarted += ehSessionStarted;
			model.SessionReady += ehSessionReady;
			model.SessionCancelled += ehSessionCancelled;
			model.ActiveSessionChanged += ehActiveSessionChanged;
			model.LocationNavigationRequested += ehLocationNavigationRequested;
			this.DataContext = model;
			// The storage is passed as-is, including null when Info is null.
			options = ADevcrEngineReferencesOptions::ReferencesControlOptions.LoadFrom(Info?.OptionsStorage);
			OptionsToControls(options?.Sessions);
			// Assigned after the controls are filled; if the model raises PropertyChanged for
			// Options, ehSessionsPropertyChanged copies the same values into the controls again.
			model.Options = options?.Sessions;
			// Only Refresh and New Search are enabled here; the remaining buttons follow the
			// search state through EnableButtons and DisableButtons.
			if(btnRefresh != null)
				btnRefresh.IsEnabled = true;
			if(btnNewSearch != null)
				btnNewSearch.IsEnabled = true;
		}
		public void Stop() {
			// Cancels before clearing, so a running search is stopped before its session data is
			// removed.
			CancelActiveSearch();
			Clear();
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model != null) {
				model.SessionStarted -= ehSessionStarted;
				model.SessionReady -= ehSessionReady;
				model.SessionCancelled -= ehSessionCancelled;
			}
			// Options are saved only when both they and Info exist.
			if(options != null && Info != null)
				options?.SaveTo(Info.OptionsStorage);
			if(btnRefresh != null)
				btnRefresh.IsEnabled = false;
			if(btnNewSearch != null)
				btnNewSearch.IsEnabled = false;
		}
		public void Clear() {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			model?.Clear();
		}
		public void SearchReferences(bool makeNewSession) {
			var editor = LayoutTreeHelper.GetVisualChildren(this).OfType<SearchTextBox>().FirstOrDefault();
			// The filter text is cleared before searching so that results from the new or
			// refreshed search are not filtered by an old pattern.
			if(editor != null) editor.Text = "";
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model == null)
				return;
			// A refresh with no sessions still starts a new one; for example,
			// SearchReferences(false) on an empty model calls StartNewReferencesSession.
			if(makeNewSession || (model.Sessions.Count() == 0))
				model.StartNewReferencesSession();
			else
				model.RefreshActiveSession();
		}
		public void AddSession(string sessionName, IEnumerable<ILocationInfo> locations) {
			// Adds the session with no scope filter, passing null.
			AddSession(sessionName, locations, null);
		}
		public void AddSession(string sessionName, IEnumerable<ILocationInfo> locations, ADevcrFoundationReferencesView::ScopeFilter scopeFilter) {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			model?.AddSession(sessionName, locations, scopeFilter);
		}
		/// <summary>
		/// Returns false when no SearchTextBox is among the visual children, and true after
		/// focusing it.
		/// </summary>
		public bool FocusSearchControl() {
			var editor = LayoutTreeHelper.GetVisualChildren(this).OfType<SearchTextBox>().FirstOrDefault();
			if(editor == null)
				return false;
			editor.FocusSearchControl();
			return true;
		}
		public void FocusListIfNeeded() {
			// Does nothing when the sessions element is null.
			sessions?.FocusListIfNeeded();
		}
		public void NavigateToPreviousReference() {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model == null)
				return;
			// The model moves the selection; if the result is not an ILocationViewModel, the cast
			// yields null and NavigateToCode does nothing.
			var location = model?.SelectPrevLocation() as ADevcrFoundationReferencesView::ILocationViewModel;
			NavigateToCode(location, false);
		}
		public void NavigateToNextReference() {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			// With no model the chain yields null and NavigateToCode returns, so no explicit model
			// check is needed here.
			var location = model?.SelectNextLocation() as ADevcrFoundationReferencesView::ILocationViewModel;
			NavigateToCode(location, false);
		}
		public bool CanNavigateToNextReference() {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			// Returns false without a SessionsViewModel; otherwise the model decides.
			if(model == null)
				return false;
			return model.CanSelectNextLocation();
		}
		public bool CanNavigateToPreviousReference() {
			var model = DataContext as ADevcrEngineReferencesUIView::SessionsViewModel;
			if(model == null)
				return false;
			return model.CanSelectPrevLocation();
		}
	}
}
