/*
 * Keeps the state of a keyboard-driven filter panel for a completion list, with one item per kind
 * of completion (namespaces, classes, methods, snippets and so on) plus an "All" item. Key events
 * come from the key handler service once Activate subscribes to them. A lone tap of Ctrl, timed
 * against the configured tap delay, shows the panel, and a letter key or item selection then sets
 * FilterValue. Every change of FilterValue raises FilterChanged, and Percolate lets callers test
 * each completion against both this filter and the hierarchy filter. Show recomputes which kinds
 * are present in the selected completion set and enables only those items and shortcut letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Windows.Wpf.Controls;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Utils;
using DevExpress.IntelliRush.Options;

namespace DevExpress.CodeRush.Intellisense.UI
{
    public class FilterViewModel : ViewModelBase
    {
        /// <summary>
        /// _CtrlPressing and _ShiftPressing are set only by HandleShiftCtrlKeys, while both this
        /// panel and the hierarchy panel are visible, and any key release clears them.
        /// _ShowKeyTapping stays true only while a Ctrl press, made with the panel hidden, has not
        /// been followed by another key.
        /// </summary>
        bool
            _AllAvailable,
            _ClassesAvailable,
            _CtrlPressing,
            _DelegatesAvailable,
            _EnumsAvailable,
            _EventsAvailable,
            _ExtensionMethodsAvailable,
            _FieldsAvailable,
            _InterfacesAvailable,
            _MethodsAvailable,
            _NamespacesAvailable,
            _PropertiesAvailable,
            _ShiftPressing,
            _ShowKeyTapping,
            _SnippetsAvailable,
            _StructsAvailable;

        /// <summary>
        /// Hash code of the event args from the last Ctrl release that was fully handled; ehKeyUp
        /// ignores a Ctrl release whose args give the same hash.
        /// </summary>
        int lastKeyUpCtrlCode;
        /// <summary>
        /// One-shot timer started on the first Ctrl press of a tap; it stays non-null until
        /// TimerCallback runs, so a held or repeated Ctrl press cannot start a second one.
        /// </summary>
        System.Threading.Timer _TapTimer;
        /// <summary>
        /// Set when the tap delay passes while Ctrl is still held as a lone tap; a Ctrl release
        /// then hides instead of showing, and the release resets it.
        /// </summary>
        bool _TapTimerElapsed;
        bool _VariablesAvailable;
        /// <summary>
        /// Cache for ShortcutLetterBrush, filled on first access.
        /// </summary>
        Brush shortcutLetterBrush;
        Visibility _Visibility;

        /// <summary>
        /// The hierarchy view model must be assigned before InitializeItemsAvailability, which sets
        /// its Available flag. Setting FilterValue to All raises FilterChanged, but no outside
        /// handler can be attached yet inside the constructor. Outside design mode the panel starts
        /// hidden.
        /// </summary>
        public FilterViewModel(IntelliRushViewModel viewModel, HierarchyFilterViewModel hierarchyViewModel, StatusHintViewModel statusHint, IIntelliRushService service)
        {
            ((ISupportParentViewModel)this).ParentViewModel = viewModel;
            this.hierarchyViewModel = hierarchyViewModel;
            this.service = service;
            this.statusHint = statusHint;

            InitializeItems();
            InitializeItemsAvailability();

            AllItemSelected = new DelegateCommand(() => HandleItemSelected(AllItem));

            IsActive = true;
            IsShow = false;

            FilterValue = CompletionType.All;
            if (!IsInDesignMode)
                Hide();
        }

        /// <summary>
        /// Looks up the label for the kind in hints, which InitializeItems fills before any call,
        /// so a kind without a label would throw KeyNotFoundException.
        /// </summary>
        void AddHint(List<FilterItem> list, CompletionType completionType, Expression<Func<bool>> availabilityCheck)
        {
            list.Add(FilterItem.Create(this, hints[completionType], completionType, availabilityCheck));
        }

        void BuildStatusHint()
        {
            // The status hint is hidden only when the hierarchy view model reports that it did not
            // build one.
            if (!hierarchyViewModel.BuildStatusHint())
                StatusHint.OnHide();
        }

        /// <summary>
        /// False when there is no session or the session was dismissed; both key handlers then
        /// return without doing anything.
        /// </summary>
        bool IsSessionActive => service.Session != null && !service.Session.IsDismissed;

        /// <summary>
        /// Order matters: modifier tracking comes first, then the Ctrl tap logic, then hierarchy
        /// keys, then letter filters, then hierarchy filters. Any other key pressed while the panel
        /// is shown and Ctrl is not held falls through to Hide, so the panel closes after one
        /// keystroke whether or not it matched. Exceptions are logged and not rethrown, so a
        /// failure here does not reach the editor.
        /// </summary>
        void ehKeyDown(object sender, KeyEventArgs ea)
        {
            try
            {
                if (!IsSessionActive)
                    return;

                if (HandleShiftCtrlKeys(ea.Key))
                {
                    ea.Handled = true;
                    return;
                }

                // Any key other than Ctrl breaks a tap in progress, so Ctrl plus another key never
                // counts as a tap on release.
                _ShowKeyTapping = false;
                if (ea.Key == Key.LeftCtrl || ea.Key == Key.RightCtrl)
                {
                    // A tap is tracked only while the panel is hidden. The timer gets TapDelay as
                    // its due time and Infinite as its period, so it fires once. For example, with
                    // a delay of 300 ms, holding Ctrl for 500 ms alone lets the timer mark the tap
                    // as elapsed.
                    _ShowKeyTapping = !IsShow;
                    if (_ShowKeyTapping && !_TapTimerElapsed && _TapTimer == null)
                        _TapTimer = new System.Threading.Timer(TimerCallback, null, service.Options.TapDelay, System.Threading.Timeout.Infinite);
                    return;
                }

                if (!IsShow)
                    return;

                if (hierarchyViewModel.HandleKey(ea.Key))
                {
                    ea.Handled = true;
                    return;
                }

                if (SetFilter(ea.Key))
                {
                    ea.Handled = true;
                }
                else if (hierarchyViewModel.SetFilter(ea.Key, _CtrlPressing, _ShiftPressing))
                {
                    // A hierarchy filter resets the kind filter to All, so the two filters are not
                    // combined from this path.
                    FilterValue = CompletionType.All;
                    BuildStatusHint();
                    ea.Handled = true;
                    EventTracker.Send("IntelliRush_Filters_Hierarchy");
                }
                // While Ctrl is held the panel stays open, so Ctrl together with a hierarchy key
                // can be used.
                if (!_CtrlPressing)
                    Hide();
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Handles, in order: Ctrl held with the D5 or D0 hierarchy shortcut; a Ctrl release that
        /// ends a tap; and any other release, which hides a shown panel except for H. Exceptions
        /// are logged the same way as in ehKeyDown.
        /// </summary>
        void ehKeyUp(object sender, KeyEventArgs ea)
        {
            try
            {
                if (!IsSessionActive)
                    return;

                // Only the D5 and D0 keys are tried here, on release and while Ctrl was recorded
                // as held. A match resets FilterValue to All and closes the panel before the
                // modifier flags are cleared.
                if (_CtrlPressing && hierarchyViewModel.CanSetFilter())
                    if (hierarchyViewModel.TrySetFilter(ea.KeyboardDevice, Key.D5, _CtrlPressing, _ShiftPressing) || hierarchyViewModel.TrySetFilter(ea.KeyboardDevice, Key.D0, _CtrlPressing, _ShiftPressing))
                    {
                        FilterValue = CompletionType.All;
                        BuildStatusHint();
                        ea.Handled = true;
                        Hide();
                        return;
                    }

                // The tap flag is read before being cleared, because the Ctrl branch below needs
                // its value from the matching key press.
                var prevShowKeyTapping = _ShowKeyTapping;
                _ShowKeyTapping = _ShiftPressing = _CtrlPressing = false;

                if (ea.Key == Key.LeftCtrl || ea.Key == Key.RightCtrl)
                {
                    // A Ctrl release whose args give the same hash as the last handled one returns
                    // early, so it does not toggle the panel a second time.
                    if (ea.GetHashCode() == lastKeyUpCtrlCode)
                        return;

                    // Shows the panel only when all three hold: the tap delay has not passed, no
                    // other key broke the tap, and no key is still down. In every other case a
                    // Ctrl release hides it.
                    if (!_TapTimerElapsed && prevShowKeyTapping && ea.KeyboardDevice != null && ea.KeyboardDevice.NoAnyKeyDown())
                        Show();
                    else
                        Hide();

                    _TapTimerElapsed = false;
                    lastKeyUpCtrlCode = ea.GetHashCode();
                }
                else
                {
                    // Releasing H leaves the panel as it is.
                    if (ea.Key == Key.H)
                        return;

                    if (IsShow)
                        Hide();
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Returns true and records the modifier only when both panels are visible, so ehKeyDown
        /// then marks Shift or Ctrl as handled and skips the tap logic. In every other case it
        /// returns false and the key goes on through ehKeyDown.
        /// </summary>
        bool HandleShiftCtrlKeys(Key key)
        {
            if (Visibility != Visibility.Visible || hierarchyViewModel.Visibility != Visibility.Visible)
                return false;

            if (key == Key.LeftShift || key == Key.RightShift)
            {
                _ShiftPressing = true;
                return true;
            }

            if (key == Key.LeftCtrl || key == Key.RightCtrl)
            {
                _CtrlPressing = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The letter after each ampersand matches the key SetFilter maps to that kind (N, C, S, I,
        /// U, D, V, M, X, P, E, F, L, A), so changing a label's letter requires changing SetFilter
        /// too.
        /// </summary>
        void InitializeHints(Dictionary<CompletionType, string> hints)
        {
            hints.Add(CompletionType.Namespace, "&Namespaces");
            hints.Add(CompletionType.Class, "&Classes");
            hints.Add(CompletionType.Struct, "&Structs");
            hints.Add(CompletionType.Interface, "&Interfaces");
            hints.Add(CompletionType.Enum, "En&um");
            hints.Add(CompletionType.Delegate, "&Delegates");
            hints.Add(CompletionType.VSSnippet, "&VS Snippets");
            hints.Add(CompletionType.Method, "&Methods");
            hints.Add(CompletionType.ExtensionMethod, "E&xt. Methods");
            hints.Add(CompletionType.Property, "&Properties");
            hints.Add(CompletionType.Event, "&Events");
            hints.Add(CompletionType.Field, "&Fields");
            hints.Add(CompletionType.Variable, "&Locals");
            hints.Add(CompletionType.All, "&All");
        }


        /// <summary>
        /// The hints dictionary is created once and reused. Column0 holds the seven type-level
        /// kinds and Column1 the six member and local kinds, each in display order. The "All" item
        /// is kept apart in AllItem. Each item gets a lambda over the matching availability
        /// property.
        /// </summary>
        void InitializeItems()
        {
            if (hints == null)
            {
                hints = new Dictionary<CompletionType, string>();
                InitializeHints(hints);
            }

            var list = new List<FilterItem>();

            AddHint(list, CompletionType.Namespace, () => NamespacesAvailable);
            AddHint(list, CompletionType.Class, () => ClassesAvailable);
            AddHint(list, CompletionType.Struct, () => StructsAvailable);
            AddHint(list, CompletionType.Interface, () => InterfacesAvailable);
            AddHint(list, CompletionType.Enum, () => EnumsAvailable);
            AddHint(list, CompletionType.Delegate, () => DelegatesAvailable);
            AddHint(list, CompletionType.VSSnippet, () => SnippetsAvailable);

            Column0 = list;

            list = new List<FilterItem>();

            AddHint(list, CompletionType.Method, () => MethodsAvailable);
            AddHint(list, CompletionType.ExtensionMethod, () => ExtensionMethodsAvailable);
            AddHint(list, CompletionType.Property, () => PropertiesAvailable);
            AddHint(list, CompletionType.Event, () => EventsAvailable);
            AddHint(list, CompletionType.Field, () => FieldsAvailable);
            AddHint(list, CompletionType.Variable, () => VariablesAvailable);

            Column1 = list;

            AllItem = FilterItem.Create(this, hints[CompletionType.All], CompletionType.All, () => AllAvailable);
        }

        /// <summary>
        /// Before the first Show, only "All" is enabled and the hierarchy filter is unavailable.
        /// </summary>
        void InitializeItemsAvailability()
        {
            NamespacesAvailable = false;
            ClassesAvailable = false;
            StructsAvailable = false;
            InterfacesAvailable = false;
            MethodsAvailable = false;
            ExtensionMethodsAvailable = false;
            EventsAvailable = false;
            PropertiesAvailable = false;
            FieldsAvailable = false;
            VariablesAvailable = false;
            SnippetsAvailable = false;
            AllAvailable = true;
            hierarchyViewModel.Available = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread once the tap delay passes. It releases the timer so the
        /// next tap can start a new one. It copies _ShowKeyTapping, so the tap is marked elapsed
        /// only if Ctrl is still held alone; if Ctrl was released first, the flag is already false.
        /// </summary>
        void TimerCallback(Object state)
        {
            _TapTimer.Dispose();
            _TapTimer = null;
            _TapTimerElapsed = _ShowKeyTapping;
        }

        public bool AllAvailable
        {
            get => _AllAvailable;
            set
            {
                _AllAvailable = value;
                RaisePropertyChanged("AllAvailable");
            }
        }
        public FilterItem AllItem { get; set; }
        public ICommand AllItemSelected { get; set; }

        public bool ClassesAvailable
        {
            get => _ClassesAvailable;
            set
            {
                _ClassesAvailable = value;
                RaisePropertyChanged("ClassesAvailable");
            }
        }

        public IEnumerable<FilterItem> Column0
        {
            get => column0;
            set => SetProperty(ref column0, value, () => Column0);
        }
        public IEnumerable<FilterItem> Column1
        {
            get => column1;
            set => SetProperty(ref column1, value, () => Column1);
        }

        /// <summary>
        /// Both are null when the service, or its presenter style, is null.
        /// </summary>
        public ICompletionPresenterStyle CompletionPresenterStyle => service?.CompletionPresenterStyle;
        public TextRunProperties TextRunProperties => CompletionPresenterStyle?.TextRunProperties;

        public bool DelegatesAvailable
        {
            get => _DelegatesAvailable;
            set
            {
                _DelegatesAvailable = value;
                RaisePropertyChanged("DelegatesAvailable");
            }
        }

        /// <summary>
        /// The service is looked up lazily. A null result is not stored, so the lookup repeats on
        /// each access until a provider is found; KeyHandler and ActiveContext work the same way.
        /// </summary>
        DevExpress.IntelliRush.Options.IIntelliRushOptionsContainer OptionsProvider => optionsProvider ?? (optionsProvider = ServiceContainer.GetService<IIntelliRushOptionsContainer>());

        DevExpress.CodeRush.Foundation.Intellisense.IKeyHandler KeyHandler => keyHandler ?? (keyHandler = ServiceContainer.GetService<IKeyHandler>());

        public bool EnumsAvailable
        {
            get => _EnumsAvailable;
            set
            {
                _EnumsAvailable = value;
                RaisePropertyChanged(() => EnumsAvailable);
            }
        }

        public bool EventsAvailable
        {
            get => _EventsAvailable;
            set
            {
                _EventsAvailable = value;
                RaisePropertyChanged(() => EventsAvailable);
            }
        }

        public bool ExtensionMethodsAvailable
        {
            get => _ExtensionMethodsAvailable;
            set
            {
                _ExtensionMethodsAvailable = value;
                RaisePropertyChanged(() => ExtensionMethodsAvailable);
            }
        }

        public bool FieldsAvailable
        {
            get => _FieldsAvailable;
            set
            {
                _FieldsAvailable = value;
                RaisePropertyChanged(() => FieldsAvailable);
            }
        }

        DevExpress.CodeAnalysis.Workspaces.IActiveContextServices ActiveContext => activeContext ?? (activeContext = ServiceContainer.GetService<IActiveContextServices>());

        public bool InterfacesAvailable
        {
            get => _InterfacesAvailable;
            set
            {
                _InterfacesAvailable = value;
                RaisePropertyChanged(() => InterfacesAvailable);
            }
        }

        public bool MethodsAvailable
        {
            get => _MethodsAvailable;
            set
            {
                _MethodsAvailable = value;
                RaisePropertyChanged(() => MethodsAvailable);
            }
        }

        public bool NamespacesAvailable
        {
            get => _NamespacesAvailable;
            set
            {
                _NamespacesAvailable = value;
                RaisePropertyChanged(() => NamespacesAvailable);
            }
        }

        public bool PropertiesAvailable
        {
            get => _PropertiesAvailable;
            set
            {
                _PropertiesAvailable = value;
                RaisePropertyChanged(() => PropertiesAvailable);
            }
        }

        /// <summary>
        /// The parent view model set in the constructor, or null if the parent is not an
        /// IntelliRushViewModel; SetAvailability then leaves the flags unchanged.
        /// </summary>
        IntelliRushViewModel ViewModel => ((ISupportParentViewModel)this).ParentViewModel as IntelliRushViewModel;

        /// <summary>
        /// Copies the delegate to a local before testing for null and invoking it.
        /// </summary>
        protected virtual void OnFilterChanged()
        {
            EventHandler<EventArgs> handler = FilterChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> FilterChanged;

        /// <summary>
        /// The color comes from the options on first access and is then reused. When no options
        /// provider is found, red is cached instead.
        /// </summary>
        public System.Windows.Media.Brush ShortcutLetterBrush
        {
            get
            {
                if (shortcutLetterBrush != null)
                    return shortcutLetterBrush;

                if (OptionsProvider != null)
                    shortcutLetterBrush = new SolidColorBrush(OptionsProvider.Options.FilterShortcutLetterColor);
                else
                    shortcutLetterBrush = Brushes.Red;
                return shortcutLetterBrush;
            }
        }

        public bool SnippetsAvailable
        {
            get => _SnippetsAvailable;
            set
            {
                _SnippetsAvailable = value;
                RaisePropertyChanged(() => SnippetsAvailable);
            }
        }

        public bool StructsAvailable
        {
            get => _StructsAvailable;
            set
            {
                _StructsAvailable = value;
                RaisePropertyChanged(() => StructsAvailable);
            }
        }

        public bool VariablesAvailable
        {
            get => _VariablesAvailable;
            set
            {
                _VariablesAvailable = value;
                RaisePropertyChanged(() => VariablesAvailable);
            }
        }

        public Visibility Visibility
        {
            get => _Visibility;
            set => SetProperty(ref _Visibility, value, () => Visibility);
        }

        public HierarchyFilterViewModel Hierarchy
        {
            get => hierarchyViewModel;
            set => SetProperty(ref hierarchyViewModel, value, () => Hierarchy);
        }

        public StatusHintViewModel StatusHint
        {
            get => statusHint;
            set => SetProperty(ref statusHint, value, () => StatusHint);
        }

        /// <summary>
        /// SetAvailability runs before the panel becomes visible, so the items and letters shown
        /// match the current completion set. The status hint is shown only when no hierarchy filter
        /// is active, leaving an active hierarchy hint in place.
        /// </summary>
        internal void Show()
        {
            SetAvailability();
            Visibility = Visibility.Visible;
            hierarchyViewModel.Hide();

            if (!hierarchyViewModel.FilterActive)
                StatusHint.OnShow();

            IsShow = true;
        }

        /// <summary>
        /// Mirrors Show: collapses both panels and hides the status hint only when no hierarchy
        /// filter is active.
        /// </summary>
        internal void Hide()
        {
            Visibility = Visibility.Collapsed;
            hierarchyViewModel.Hide();

            if (!hierarchyViewModel.FilterActive)
                StatusHint.OnHide();

            IsShow = false;
        }

        /// <summary>
        /// Backing field for FilterValue; the setter writes it directly and raises FilterChanged
        /// instead of PropertyChanged.
        /// </summary>
        CompletionType filterValue;

        /// <summary>
        /// Gets or sets a value specifying the filter to be applied
        /// </summary>
        public CompletionType FilterValue
        {
            get => filterValue;
            // FilterChanged is raised on every assignment, even when the value does not change.
            set
            {
                filterValue = value;
                OnFilterChanged();
            }
        }

        /// <summary>
        /// Maps a letter key to a kind only if that kind is currently available, so a letter for an
        /// absent kind returns false and ehKeyDown offers the key to the hierarchy filter. For
        /// example, M with MethodsAvailable set makes FilterValue Method, sends the usage event
        /// IntelliRush_Filters_Method and returns true. CompletionType.None stands for "no match"
        /// and is never assigned.
        /// </summary>
        internal bool SetFilter(Key key)
        {
            CompletionType filterValue = CompletionType.None;

            if (key == Key.A && AllAvailable)
                filterValue = CompletionType.All;

            else if (key == Key.N && NamespacesAvailable)
                filterValue = CompletionType.Namespace;

            else if (key == Key.C && ClassesAvailable)
                filterValue = CompletionType.Class;

            else if (key == Key.S && StructsAvailable)
                filterValue = CompletionType.Struct;

            else if (key == Key.I && InterfacesAvailable)
                filterValue = CompletionType.Interface;

            else if (key == Key.U && EnumsAvailable)
                filterValue = CompletionType.Enum;

            else if (key == Key.D && DelegatesAvailable)
                filterValue = CompletionType.Delegate;

            else if (key == Key.M && MethodsAvailable)
                filterValue = CompletionType.Method;

            else if (key == Key.X && ExtensionMethodsAvailable)
                filterValue = CompletionType.ExtensionMethod;

            else if (key == Key.E && EventsAvailable)
                filterValue = CompletionType.Event;

            else if (key == Key.P && PropertiesAvailable)
                filterValue = CompletionType.Property;

            else if (key == Key.F && FieldsAvailable)
                filterValue = CompletionType.Field;

            else if (key == Key.L && VariablesAvailable)
                filterValue = CompletionType.Variable;

            else if (key == Key.V && SnippetsAvailable)
                filterValue = CompletionType.VSSnippet;

            if (filterValue != CompletionType.None)
            {
                FilterValue = filterValue;
                EventTracker.Send($"IntelliRush_Filters_{FilterValue.ToString()}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null or unavailable items are ignored and leave the panel open. Otherwise the hierarchy
        /// view model may take the item first, and FilterValue is set to the item's kind in every
        /// case before the panel closes.
        /// </summary>
        internal void HandleItemSelected(FilterItem filterItem)
        {
            if (filterItem == null || !filterItem.Available)
                return;

            if (hierarchyViewModel.HandleItemSelected(filterItem))
                BuildStatusHint();

            FilterValue = filterItem.Type;

            Hide();
        }

        /// <summary>
        /// Each call adds another subscription to both key events, so calls must be paired with
        /// Deactivate. Nothing is subscribed when no key handler service is found.
        /// </summary>
        internal void Activate()
        {
            if (KeyHandler != null)
            {
                KeyHandler.KeyDown += ehKeyDown;
                KeyHandler.KeyUp += ehKeyUp;
            }
        }

        internal void Deactivate()
        {
            if (KeyHandler != null)
            {
                KeyHandler.KeyDown -= ehKeyDown;
                KeyHandler.KeyUp -= ehKeyUp;
            }
        }

        /// <summary>
        /// Scans the selected completion set and counts only entries that pass the hierarchy
        /// filter. It sets a kind's flag when at least one such entry has that kind; entries of
        /// other kinds add nothing. The hierarchy filter is made available only when at least one
        /// event, property, method or field passes and the document language is supported. For
        /// example, a set with method Foo and field bar in a C# file enables Methods, Fields and
        /// the hierarchy filter. With no view model, set or completions it returns early and keeps
        /// the previous flags.
        /// </summary>
        internal void SetAvailability()
        {
            bool namespacesAvailable = false;
            bool classesAvailable = false;
            bool structsAvailable = false;
            bool interfacesAvailable = false;
            bool enumsAvailable = false;
            bool delegatesAvailable = false;
            bool methodsAvailable = false;
            bool extensionMethodsAvailable = false;
            bool eventsAvailable = false;
            bool propertiesAvailable = false;
            bool fieldsAvailable = false;
            bool variablesAvailable = false;
            bool snippetsAvailable = false;
            bool hiearachyAvailable = false;

            if (ViewModel == null || ViewModel.SelectedCompletionSet == null || ViewModel.SelectedCompletionSet.Completions == null)
                return;

            foreach (CompletionModel completion in ViewModel.SelectedCompletionSet.Completions.Values)
            {
                if (!hierarchyViewModel.Percolate(completion.DisplayText))
                    continue;

                switch (completion.Type)
                {
                    case CompletionType.Namespace:
                        namespacesAvailable = true;
                        break;
                    case CompletionType.Class:
                        classesAvailable = true;
                        break;
                    case CompletionType.Struct:
                        structsAvailable = true;
                        break;
                    case CompletionType.Interface:
                        interfacesAvailable = true;
                        break;
                    case CompletionType.Enum:
                        enumsAvailable = true;
                        break;
                    case CompletionType.Delegate:
                        delegatesAvailable = true;
                        break;
                    case CompletionType.Method:
                        methodsAvailable = true;
                        break;
                    case CompletionType.ExtensionMethod:
                        extensionMethodsAvailable = true;
                        break;
                    case CompletionType.Event:
                        eventsAvailable = true;
                        break;
                    case CompletionType.Property:
                        propertiesAvailable = true;
                        break;
                    case CompletionType.Field:
                        fieldsAvailable = true;
                        break;
                    case CompletionType.Variable:
                        variablesAvailable = true;
                        break;
                    case CompletionType.VSSnippet:
                        snippetsAvailable = true;
                        break;
                }

                switch (completion.Type)
                {
                    case CompletionType.Event:
                    case CompletionType.Property:
                    case CompletionType.Method:
                    case CompletionType.Field:
                        hiearachyAvailable = true;
                        break;
                }
            }

            NamespacesAvailable = namespacesAvailable;
            ClassesAvailable = classesAvailable;
            StructsAvailable = structsAvailable;
            InterfacesAvailable = interfacesAvailable;
            EnumsAvailable = enumsAvailable;
            DelegatesAvailable = delegatesAvailable;
            MethodsAvailable = methodsAvailable;
            ExtensionMethodsAvailable = extensionMethodsAvailable;
            EventsAvailable = eventsAvailable;
            PropertiesAvailable = propertiesAvailable;
            FieldsAvailable = fieldsAvailable;
            VariablesAvailable = variablesAvailable;
            SnippetsAvailable = snippetsAvailable;
            AllAvailable = true;

            // The language check runs once, after the loop, not for each completion.
            var avalableForLanguage = IsAvailableForLanguage();
            hierarchyViewModel.Available = hiearachyAvailable && avalableForLanguage;
        }

        /// <summary>
        /// Compares the active document language by exact string to "XAML", "C#" or "Visual Basic".
        /// A null language, or no active context service, returns false.
        /// </summary>
        bool IsAvailableForLanguage()
        {
            var lang = ActiveContext?.GetActiveDocumentLanguage();

            if (lang == "XAML" || lang == "C#" || lang == "Visual Basic")
                return true;

            return false;
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Set by Show and Hide, and read by the key handlers to decide whether keys act on the
        /// panel.
        /// </summary>
        public bool IsShow { get; set; }

        DevExpress.IntelliRush.Options.IIntelliRushOptionsContainer optionsProvider;
        IIntelliRushService service;
        IKeyHandler keyHandler;
        IActiveContextServices activeContext;
        HierarchyFilterViewModel hierarchyViewModel;
        IEnumerable<FilterItem> column0;
        IEnumerable<FilterItem> column1;
        StatusHintViewModel statusHint;
        Dictionary<CompletionType, string> hints;

        /// <summary>
        /// A completion passes when it is non-null, passes the hierarchy filter, and either
        /// FilterValue is All or its kind equals FilterValue exactly. For example, with FilterValue
        /// set to Method, a property completion is rejected even if its name matches the hierarchy
        /// filter.
        /// </summary>
        public bool Percolate(ICompletionModel completion)
        {
            if (completion == null)
                return false;

            if (!hierarchyViewModel.Percolate(completion.DisplayText))
                return false;

            if (FilterValue == CompletionType.All)
                return true;

            return FilterValue == completion.Type;
        }

        /// <summary>
        /// Clears only the hierarchy view model's column; the kind filter and availability flags
        /// are not changed.
        /// </summary>
        public void Refresh()
        {
            hierarchyViewModel.ClearColumn();
        }
    }
}
