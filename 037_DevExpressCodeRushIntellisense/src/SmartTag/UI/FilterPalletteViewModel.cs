/*
 * Drives a filter palette for a smart tag session. Setting Session unhooks the old session. When
 * the new session's properties ask for the palette, it builds a filters layout, either from the
 * session's presenter provider or from a default view and view model, and subscribes to the shared
 * key handler. A lone tap of Ctrl shows the palette. While it is shown, each key is turned into a
 * character and offered to the layout's SetFilter, and an unmatched key hides the palette unless
 * Ctrl is held or the layout eats keys. KeyDown and KeyUp share tap state through the Ctrl, timer
 * and filterIsSet fields, so each key up relies on the flags its key down left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Foundation.Windows.Wpf.Controls;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class FilterPalletteViewModel : PresenterPropertiesOwner {
        /// <summary>
        /// Set when Ctrl goes down while the palette is visible, and cleared on every key up. While
        /// it is true, an unmatched key does not hide the palette.
        /// </summary>
        bool _CtrlPressing;
        /// <summary>
        /// True from a Ctrl key down made while the palette is hidden until the next other key down
        /// or any key up. A Ctrl release shows the palette only if this is still true.
        /// </summary>
        bool _ShowKeyTapping;
        /// <summary>
        /// One-shot 3-second timer started on the first Ctrl down of a tap; it is null when no tap
        /// is being timed.
        /// </summary>
        System.Threading.Timer _TapTimer;
        Visibility groupsVisibility = Visibility.Collapsed;
        bool isEmpty = true;
        /// <summary>
        /// Set by the timer callback when Ctrl was still held alone after 3 seconds, which turns
        /// the Ctrl release into a Hide instead of a Show.
        /// </summary>
        bool _TapTimerElapsed;
        ISmartTagSession session;
        IFiltersLayoutViewModel filtersLayoutViewModel;
        FrameworkElement filtersLayoutView;
        /// <summary>
        /// Whether the latest key down matched a filter; the matching key up reads it and resets it
        /// in its finally block.
        /// </summary>
        bool filterIsSet;
        bool isShow;

        internal Foundation.Intellisense.IKeyHandler KeyHandler { get; set; }

        public FilterPalletteViewModel() {
            // The status hint starts hidden and forwards its apply request to OnApplyFilter.
            StatusHint = new StatusHintViewModel();
            StatusHint.ApplyFilterRequested += ehApplyFilterRequested;
            StatusHint.OnHide();
            GroupsVisibility = Visibility.Collapsed;
        }

        void ehApplyFilterRequested(object sender, EventArgs e) {
            OnApplyFilter();
        }

        /// <summary>
        /// The handler is resolved once and then cached. While GetService returns null, SwitchOn
        /// subscribes nothing, and the lookup is retried on the next SwitchOn or parent change.
        /// </summary>
        void InitHookKeyHandlerIfNeeded() {
            if(KeyHandler != null)
                return;
            KeyHandler = GetService<Foundation.Intellisense.IKeyHandler>();
        }

        void ehKeyUp(object sender, KeyEventArgs ea) {
            HandleKeyUp(ea);
        }

        /// <summary>
        /// A Ctrl key down is swallowed and recorded in _CtrlPressing only while the palette is
        /// visible. Returning false lets HandleKeyDown treat the key as the start of a tap.
        /// </summary>
        bool HandleShiftCtrlKeys(Key key) {
            if(GroupsVisibility != Visibility.Visible)
                return false;
            if(key == Key.LeftCtrl || key == Key.RightCtrl) {
                _CtrlPressing = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Copying _ShowKeyTapping means the timeout counts only if
        /// no other key has interrupted the tap.
        /// </summary>
        void TimerCallback(object state) {
            _TapTimer?.Dispose();
            _TapTimer = null;
            _TapTimerElapsed = _ShowKeyTapping;
        }

        void ehKeyDown(object sender, KeyEventArgs ea) {
            HandleKeyDown(ea);
        }

        /// <summary>
        /// With no filters there is nothing to match, so the key is never consumed.
        /// </summary>
        bool SetFilter(Key key) {
            if(IsEmpty) return false;
            char ch = key.ToUnicodeChar();
            return SetFilter(ch);
        }

        /// <summary>
        /// forceHide comes from the keyboard ApplyFilter command; otherwise the layout decides
        /// through HideAfterApplyFilter. Exceptions from ApplyFilter subscribers are logged, not
        /// rethrown.
        /// </summary>
        void OnApplyFilter(bool forceHide = false) {
            try {
                ApplyFilter?.Invoke(this, EventArgs.Empty);
                if(forceHide || FiltersLayoutViewModel?.HideAfterApplyFilter == true)
                    Hide();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Runs only when IsEmpty changes; becoming non-empty does not show the groups.
        /// </summary>
        void UpdateVisibility() {
            if(IsEmpty)
                GroupsVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Dismissed is hooked for every non-null session, but the layout and the key handler are
        /// hooked only when ShowFilterPallete is true.
        /// </summary>
        void HookSession() {
            if(Session != null) {
                Session.Dismissed += ehDismissed;
            }
            if(Session?.Properties?.ShowFilterPallete == true) {
                SetupFiltersLayout();
                SwitchOn();
            }
        }

        /// <summary>
        /// Dismissal tears down the layout and the key subscriptions; Session itself keeps its
        /// value.
        /// </summary>
        void ehDismissed(object sender, EventArgs e) {
            try {
                ClearFilterLayout();
                UnHookSession();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the view model, so the discarded layout can no longer call
        /// back into this palette.
        /// </summary>
        void ClearFilterLayout() {
            if(FiltersLayoutViewModel != null) {
                FiltersLayoutViewModel.ApplyFilter -= ehApplyFilter;
                FiltersLayoutViewModel.FilterChanged -= ehFilterChanged;
                FiltersLayoutViewModel = null;
            }
            FiltersLayoutView = null;
        }

        void SetupFiltersLayout() {
            if(ViewModelBase.IsInDesignMode)
                return;
            // The palette is empty when there are no session properties, or when there is neither
            // a presenter provider nor any IFilterRule in FilterRules. An empty palette ignores
            // all keys.
            IsEmpty = (Session == null) || (Session.Properties == null);
            if(IsEmpty)
                return;
            IsEmpty = (Session.Properties.FiltersLayoutPresenterProvider == null) &&
                (Session.Properties.FilterRules == null || !Session.Properties.FilterRules.Any(x => x is IFilterRule));
            if(IsEmpty)
                return;
            InitFiltersLayout();
        }

        private void InitFiltersLayout() {
            // A provider must return both a presenter and a view model. If either is null, the
            // palette becomes empty and the default layout is not used instead.
            IFiltersLayoutPresenterProvider provider = Session.Properties.FiltersLayoutPresenterProvider;
            if(provider != null) {
                IFiltersLayoutViewModel viewModel;
                FrameworkElement presenter = provider.CreatePresenter(Session, out viewModel);
                if(presenter == null || viewModel == null) {
                    IsEmpty = true;
                    return;
                }
                if(presenter != null && viewModel != null) {
                    FiltersLayoutViewModel = viewModel;
                    ((ISupportParentViewModel)FiltersLayoutViewModel).ParentViewModel = this;
                    FiltersLayoutViewModel.ApplyFilter += ehApplyFilter;
                    FiltersLayoutViewModel.FilterChanged += ehFilterChanged;
                    FiltersLayoutView = presenter;
                    return;
                }
            }
            // Without a provider, the default view model is built from the session and set as the
            // DataContext of the default view.
            FiltersLayoutViewModel = new DefaultFiltersLayoutViewModel(Session);
            ((ISupportParentViewModel)FiltersLayoutViewModel).ParentViewModel = this;
            FiltersLayoutViewModel.ApplyFilter += ehApplyFilter;
            FiltersLayoutViewModel.FilterChanged += ehFilterChanged;
            FiltersLayoutView = new DefaultFiltersLayoutView() { DataContext = FiltersLayoutViewModel };
        }

        /// <summary>
        /// The status hint is told about filter changes only when the layout asks for it through
        /// ChangeStatusOnFilterChanged.
        /// </summary>
        void ehFilterChanged(object sender, EventArgs e) {
            try {
                if(FiltersLayoutViewModel != null && FiltersLayoutViewModel.ChangeStatusOnFilterChanged)
                    StatusHint.OnFilterChanged();
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        void ehApplyFilter(object sender, EventArgs e) {
            OnApplyFilter();
        }

        /// <summary>
        /// Also runs before each new session is assigned, so old handlers are removed before new
        /// ones are added and never doubled.
        /// </summary>
        void UnHookSession() {
            if(Session != null) {
                Session.Dismissed -= ehDismissed;
            }
            ClearFilterLayout();
            SwitchOff();
        }

        protected override void OnParentViewModelChanged(object parentViewModel) {
            base.OnParentViewModelChanged(parentViewModel);
            InitHookKeyHandlerIfNeeded();
        }

        /// <summary>
        /// Paired with SwitchOff; both do nothing while no key handler is found.
        /// </summary>
        internal void SwitchOn() {
            InitHookKeyHandlerIfNeeded();
            if(this.KeyHandler == null) return;
            this.KeyHandler.KeyDown += ehKeyDown;
            this.KeyHandler.KeyUp += ehKeyUp;
        }

        internal void SwitchOff() {
            if(this.KeyHandler == null) return;
            this.KeyHandler.KeyDown -= ehKeyDown;
            this.KeyHandler.KeyUp -= ehKeyUp;
        }

        /// <summary>
        /// Example tap: Ctrl down with the palette hidden sets _ShowKeyTapping and starts the
        /// timer, and Ctrl up within 3 seconds with no key still down calls Show. Pressing C in
        /// between clears _ShowKeyTapping, so the Ctrl up calls Hide instead.
        /// </summary>
        internal void HandleKeyUp(KeyEventArgs ea) {
            try {
                if(IsEmpty) return;
                // The flags are read and reset first, so the next key sequence starts clean
                // whichever branch runs.
                bool showKeyTapping = _ShowKeyTapping;
                _ShowKeyTapping = false;
                _CtrlPressing = false;
                if(ea.Key == Key.LeftCtrl || ea.Key == Key.RightCtrl) {
                    // A Ctrl up while the palette is visible falls through to Hide, because the
                    // Ctrl down that preceded it left _ShowKeyTapping false. So a second tap of
                    // Ctrl closes the palette.
                    if(!_TapTimerElapsed && showKeyTapping && ea.KeyboardDevice != null && ea.KeyboardDevice.NoAnyKeyDown())
                        Show();
                    else
                        Hide();
                    // The timer is cleared and _TapTimerElapsed is reset on every Ctrl release, so
                    // the next tap is timed from scratch.
                    System.Threading.Timer tapTimer = _TapTimer;
                    _TapTimer = null;
                    tapTimer?.Dispose();
                    _TapTimerElapsed = false;
                    
                }
                else {
                    // A non-Ctrl key up hides the open palette unless its key down set a filter or
                    // the layout eats keys in its active state.
                    if(!filterIsSet && IsShow) {
                        if(FiltersLayoutViewModel?.EatKeysInActiveState != true)
                            Hide();
                    }
                }
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
            finally {
                filterIsSet = false;
            }
        }

        internal void HandleKeyDown(KeyEventArgs ea) {
            if(IsEmpty) return;
            // Ctrl with the palette visible is marked handled and goes no further.
            if(HandleShiftCtrlKeys(ea.Key)) {
                ea.Handled = true;
                return;
            }
            // Any non-Ctrl key down cancels a pending Ctrl tap.
            _ShowKeyTapping = false;
            if(ea.Key == Key.LeftCtrl || ea.Key == Key.RightCtrl) {
                // Auto-repeated Ctrl downs keep the flag set but do not restart a running timer.
                // The period of -1 makes the timer fire once.
                _ShowKeyTapping = !IsShow;
                if(_ShowKeyTapping && !_TapTimerElapsed && _TapTimer == null) {
                    _TapTimer = new System.Threading.Timer(TimerCallback, null, 3000, -1);
                }
                return;
            }
            if(!IsShow) return;
            // Keys reach the filters only while the palette is shown. A matched key, or any key
            // when the layout eats keys, is marked handled.
            filterIsSet = SetFilter(ea.Key);
            bool eatKeysInActiveState = FiltersLayoutViewModel != null && FiltersLayoutViewModel.EatKeysInActiveState;
            if(filterIsSet || eatKeysInActiveState)
                ea.Handled = true;
            // While Ctrl is held, an unmatched key leaves the palette open.
            if(_CtrlPressing) return;
            if(!filterIsSet && !eatKeysInActiveState) Hide();
        }

        internal void Hide() {
            GroupsVisibility = Visibility.Collapsed;
            StatusHint.OnHide();
            IsShow = false;
        }

        internal void Show() {
            GroupsVisibility = Visibility.Visible;
            StatusHint.OnShow();
            IsShow = true;
            OnShown();
        }

        void OnShown() {
            if(Shown != null)
                Shown(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns false when no layout exists, so the key is not consumed.
        /// </summary>
        internal bool SetFilter(char ch) {
            if (FiltersLayoutViewModel == null) return false;
            return FiltersLayoutViewModel.SetFilter(ch);
        }

        /// <summary>
        /// Design-time placeholders named FilterRule0 to FilterRule{count-1}; for example, count 2
        /// gives FilterRule0 and FilterRule1. A count of zero or less yields an empty array.
        /// </summary>
        internal static IFilterRule[] GetDesignTimeItems(int count) {
            if(count <= 0)
                return new IFilterRule[0];
            IFilterRule[] rule = new IFilterRule[count];
            for(int i = 0; i < count; i++) {
                rule[i] = new DesignTimeFilterRule() { Name = "FilterRule" + i.ToString(), KeyChar = 0xA };
            }
            return rule;
        }

        /// <summary>
        /// Returns an empty sequence when no layout is built, so callers can enumerate without a
        /// null check.
        /// </summary>
        internal IEnumerable<ISearchRule> GetActiveSearchRules() {
            if(filtersLayoutViewModel != null)
                    return filtersLayoutViewModel.GetActiveSearchRules();
            return new ISearchRule[] {};
        }

        /// <summary>
        /// Commands work only while the groups are visible. ShowFilter is reported as handled
        /// without doing anything else, and ApplyFilter always hides the palette afterwards.
        /// </summary>
        public bool ExecuteKeyboardCommand(KeyboardCommand command) {
            if (!IsActive)
                return false;
            if(command == KeyboardCommand.ApplyFilter) {
                OnApplyFilter(forceHide: true);
                return true;
            }
            if(command == KeyboardCommand.ShowFilter) {
                return true;
            }
            return false;
        }
        public bool IsEmpty {
            get { return isEmpty; }
            set {
                SetProperty(ref isEmpty, value, nameof(IsEmpty), UpdateVisibility);
            }
        }
        /// <summary>
        /// True exactly while the groups are visible; the GroupsVisibility setter raises its change
        /// notification.
        /// </summary>
        public bool IsActive {
            get { return GroupsVisibility == Visibility.Visible; }
        }
        public Visibility GroupsVisibility {
            get { return groupsVisibility; }
            set {
                SetProperty(ref groupsVisibility, value, nameof(GroupsVisibility),
                () => RaisePropertyChanged("IsActive"));
            }
        }
        /// <summary>
        /// Reassigning the current session is ignored. Otherwise the old session is fully unhooked
        /// before the new one is hooked.
        /// </summary>
        public ISmartTagSession Session {
            get { return session; }
            set {
                if (session == value) return;
                UnHookSession();
                session = value;
                HookSession();
            }
        }
        public IFiltersLayoutViewModel FiltersLayoutViewModel {
            get { return filtersLayoutViewModel; }
            set {
                SetProperty(ref filtersLayoutViewModel, value, nameof(FiltersLayoutViewModel));
            }
        }
        public FrameworkElement FiltersLayoutView {
            get { return filtersLayoutView; }
            set {
                SetProperty(ref filtersLayoutView, value, nameof(FiltersLayoutView));
            }
        }
        /// <summary>
        /// Set together with GroupsVisibility by Show and Hide. Key handling checks IsShow, while
        /// keyboard commands check IsActive.
        /// </summary>
        public bool IsShow {
            get { return isShow; }
            set {
                SetProperty(ref isShow, value, nameof(IsShow));
            }
        }
        public StatusHintViewModel StatusHint { get; set; }
        public event EventHandler<EventArgs> ApplyFilter;
        public event EventHandler Shown;
    }
}
