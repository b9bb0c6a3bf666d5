/*
 * Keeps one static field for each monitor and service, exposes them through static properties, and
 * holds the add-in's lifecycle flags and a separate load state. A host first calls
 * SetupMonitorManager and SetupServiceManager, which create every object and register it with the
 * two managers. It then calls InitializeZenmeRix, which stores the host object and has the
 * managers initialize everything, monitors before services. FinalizeZenmeRix runs the path the
 * other way round: services finalize, then monitors, and then the references are cleared. Every
 * change to the CodeRushState flags goes through AddState, ChangeState, RemoveState or
 * UpdateState, and each of them reports the old and new values to EventNexus, while
 * ChangeLoadState swaps the load state without any notification.
 */
using System;
using System.ComponentModel;
using EnvDTE;
using Extensibility;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using Diagnostics = DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Undo;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Achievements;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.CodeStyle;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.StatusBar;
using DevExpress.ZenmeRix.TextClassification;
using DevExpress.ZenmeRix.XPO;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Provides access to ZenmeRix state and a set of static services.
    /// </summary>
    public class CodeRush
    {
        /// <summary>
        /// Assigned in InitializeZenmeRix only after the null, Initialized and manager checks have
        /// passed and the Initializing flag is set, so a call rejected by those checks leaves the
        /// stored host object as it was.
        /// </summary>
        static EnvDTE.DTE _ApplicationObject;
        /// <summary>
        /// The class starts out both Unloaded and Finalized. InitializeZenmeRix removes Finalized
        /// when it sets Initializing.
        /// </summary>
        static CodeRushState _CurrentState = (CodeRushState.Unloaded | CodeRushState.Finalized);
        /// <summary>
        /// Kept apart from _CurrentState, which has its own Unloaded bit. Only ChangeLoadState
        /// writes it, and the four Is... properties compare it for equality, so at most one of them
        /// is true at any time.
        /// </summary>
        static ZenmeRixLoadState _LoadState = ZenmeRixLoadState.Unloaded;
        static bool _LoadedAsAutoLoadContext = false;

        /// <summary>
        /// Created and registered with the service manager in SetupServiceManager like the service
        /// fields, and cleared by CleanUpReferences with them; exposed through Actions.
        /// </summary>
        private static ActionCollection _Actions;

        /// <summary>
        /// The managers handed to SetupMonitorManager and SetupServiceManager; InitializeZenmeRix
        /// refuses to run while either is null, and CleanUpReferences sets both back to null.
        /// </summary>
        private static MonitorManager _Monitors;
        private static ServiceManager _Services;
        /// <summary>
        /// Set by RegisterLoaderEngine, which rejects a second engine, and cleared by
        /// UnregisterLoaderEngine; CleanUpReferences does not touch it, so a registered engine
        /// stays in place across FinalizeZenmeRix.
        /// </summary>
        private static ILoaderEngine _LoaderEngine;

        /// <summary>
        /// Each monitor field gets a fresh instance, which is added to _Monitors, whenever
        /// SetupMonitorManager runs; the internal properties near the end of the class return these
        /// fields, and the idle-timer, navigation and VC project methods call into them directly.
        /// </summary>
        private static ClipboardMonitor _ClipboardMonitor;
        private static EditorIdleMonitor _EditorIdleMonitor;
        private static EventMonitor _EventMonitor;
        private static IDEMonitor _IDEMonitor;
        private static IncrementalSearchMonitor _IncrementalSearchMonitor;
        private static HookMonitor _HookMonitor;
        private static NavigationMonitor _NavigationMonitor;
        private static SolutionMonitor _SolutionMonitor;
        private static SourceModelMonitor _SourceModelMonitor;
        private static UndoMonitor _UndoMonitor;
        private static VCProjectEngineEventsMonitor _VCProjectEngineEventsMonitor;

        /// <summary>
        /// Each service field gets one instance from SetupServiceManager and is returned unchanged
        /// by a public property further down, so the property value changes whenever setup runs
        /// again or CleanUpReferences clears the field.
        /// </summary>
        private static ActionHintServices _ActionHint;
        private static AchievementServices _Achievements;
        private static AdornmentServices _Adornments;
        private static AssemblyServices _Assembly;
        private static BreakpointServices _Breakpoint;
        private static BigHintServices _BigHint;
        private static CaretServices _Caret;
        private static ClipboardServices _Clipboard;
        private static CodeModServices _CodeMod;
        private static CodeEditorServices _CodeEditor;
        private static CodeStyleServices _CodeStyle;
        private static ColorServices _Color;
        private static CommandServices _Command;
        private static ContextServices _Context;
        private static ContentServices _Content;
        private static ContractServices _Contract;
        private static CriteriaServices _Criteria;
        private static DebuggerServices _Debugger;
        private static DebugVisualizerServices _DebugVisualizer;
        private static DecompilerServices _Decompiler;
        private static DesignerServices _Designer;
        private static DialogServices _Dialogs;
        private static TextBufferService _TextBuffers;
        private static DocumentServices _Documents;
        private static EditorServices _Editor;
        private static EditPointServices _EditPoints;
        private static TextFieldServices _TextFields;
        private static FileServices _File;
        private static GlobalConstants _Constants;
        private static GraphicServices _Graphics;
        private static GUIDsServices _GUIDs;
        private static HintServices _Hints;
        private static HistoryServices _History;
        private static IDEServices _IDE;
        private static NamespaceImportService _NamespaceImport;
        private static IntellassistServices _Intellassist;
        private static IntellisenseServices _Intellisense;
        private static InterfaceRegistration _Interfaces;
        private static KeyboardServices _Key;
        private static LanguageServices _Language;
        private static LinkedIdentifierServices _LinkedIdentifiers;
        private static LocationServices _Location;
        private static MenuServices _Menus;
        private static MarkerServices _Markers;
        private static MultiSelect.MultiSelectServices _MultiSelect;
        private static OptionsServices _Options;
        private static ViewPaneServices _ViewPane;
        private static OutliningServices _Outline;
        private static PlugInExtensionServices _PlugInExtensions;
        private static ProfilingServices _Profiling;
        private static ProjectServices _Project;
        private static ProjectItemServices _ProjectItems;
        private static RefactoringServices _Refactoring;
        private static Replacement.ConfirmChangesService _ConfirmChanges;
        private static StateServices _States;
        private static ReflectionServices _Reflection;
        private static RegExServices _RegEx;
        private static Resources _Resources;
        private static SelectionServices _Selection;
        private static SerializationServices _Serialization;
        private static SmartTagServices _SmartTags;
        private static SolutionServices _Solution;
        private static SourceModelServices _SourceModel;
        private static StatusBarServices _StatusBar;
        private static StringProviderServices _Strings;
        private static SynchronizationService _Synchronization;
        private static DynamicListProviderServices _DynamicLists;
        private static StringServices _StrUtil;
        private static TemplateServices _Templates;
        private static TextCommandServices _TextCommands;
        private static TextViewServices _TextViews;
        private static TestServices _Test;
        private static TextExpansionServices _TextExpansions;
        private static ToolWindowsServices _ToolWindows;
        private static TypeInitializersProviderServices _TypeInitializers;
        private static UndoServices _UndoStack;
        private static VersionServices _Version;
        private static VSSettingsServices _VSSettings;
        private static WindowsServices _Windows;
        private static WizardsServices _Wizards;
        private static XPOServices _XPO;

        private static NavigationServices _Navigation;
        private static IssueServices _Issues;
        private static FeatureService _Feature;
        private static ProgressService _ProgressService;
        private static Testing.UnitTestService _UnitTestService;

        private static MarginServices _Margins;
        private static TextClassificationServices _TextClassification;
        private static ThirdPartyExtensionsService _ThirdPartyExtensions;
        private static SearcherServices _Searchers;
        private static Sharing.SharingServices _Sharing;
        private static BuildServices _Build;
        private static QuickLaunch.QuickLaunchIntegrationService _QuickLaunchIntegration;
        private static IntelliRushServices _IntelliRush;
        private static NuGet.NuGetServices _NuGet;

        /// <summary>
        /// Runs after both managers have finished FinalizeAll and before the Finalized flag is set,
        /// so throughout finalization every property still returns its object. Afterwards the
        /// properties whose fields are cleared here return null, so code running after
        /// FinalizeZenmeRix sees null rather than a finalized instance.
        /// </summary>
        private static void CleanUpReferences()
        {
            _ApplicationObject = null;
            _Monitors = null;
            _Services = null;
            _IDEMonitor = null;
            _EventMonitor = null;
            _ClipboardMonitor = null;
            _NavigationMonitor = null;
            _EditorIdleMonitor = null;
            _HookMonitor = null;
            _SolutionMonitor = null;
            _UndoMonitor = null;
            _SourceModelMonitor = null;
            _VCProjectEngineEventsMonitor = null;

            _Serialization = null;
            _IDE = null;
            _TextViews = null;
            _TextBuffers = null;
            _Documents = null;
            _VSSettings = null;
            _Interfaces = null;
            _Editor = null;
            _Caret = null;
            _Color = null;
            _Options = null;
            _ViewPane = null;
            _Language = null;
            _Markers = null;
            _Assembly = null;
            _Version = null;
            _Selection = null;
            _Reflection = null;
            _Key = null;
            _Clipboard = null;
            _UndoStack = null;
            _Command = null;
            _Outline = null;
            _CodeStyle = null;
            _StrUtil = null;
            _Graphics = null;
            _Wizards = null;
            _Menus = null;
            _ToolWindows = null;
            _Intellassist = null;
            _Intellisense = null;
            _RegEx = null;
            _Resources = null;
            _Strings = null;
            _ActionHint = null;
            _BigHint = null;
            _SourceModel = null;
            _Designer = null;
            _Windows = null;
            _Breakpoint = null;
            _Location = null;
            _Solution = null;
            _ProjectItems = null;
            _Project = null;
            _Profiling = null;
            _File = null;
            _TextFields = null;
            _PlugInExtensions = null;
            _Context = null;
            _Content = null;
            _Contract = null;
            _Criteria = null;
            _CodeMod = null;
            _Templates = null;
            _Hints = null;
            _History = null;
            _Dialogs = null;
            _Test = null;
            _Refactoring = null;
            _ConfirmChanges = null;
            _CodeEditor = null;
            _States = null;
            _Debugger = null;
            _DebugVisualizer = null;
            _Decompiler = null;
            _LinkedIdentifiers = null;

            _Actions = null;

            _TextCommands = null;
            _GUIDs = null;
            _Constants = null;
            _EditPoints = null;
            _TextExpansions = null;
            _Synchronization = null;
            _SmartTags = null;
            _Issues = null;
            _ProgressService = null;
            _UnitTestService = null;
            _Adornments = null;
            _Achievements = null;
            _StatusBar = null;
            _Margins = null;
            _TextClassification = null;
            _Searchers = null;
            _QuickLaunchIntegration = null;
            _NamespaceImport = null;
            _IntelliRush = null;
        }

        /// <summary>
        /// Gives back a readable error text instead of throwing when _VSSettings is unset, so the
        /// log line in InitializeZenmeRix always has something to print. Otherwise it casts the
        /// settings' version value to the common VisualStudioVersion type and asks
        /// VisualStudioManager for its text.
        /// </summary>
        private static string VisualStudioVersionText
        {
            get
            {
                if (_VSSettings == null)
                    return "ERROR: ServiceManager must be set before the current Visual Studio version can be retrieved.";

                return DevExpress.CodeRush.Common.VisualStudioManager.GetVisualStudioVersionText((DevExpress.ZenmeRix.Common.VisualStudioVersion)_VSSettings.VisualStudioVersion);
            }
        }

        /// <summary>
        /// Shows any URL in Visual Studio windows.
        /// </summary>
        /// <param name="aURL">
        /// URL to show.
        /// </param>
        public static void ShowURL(String aURL)
        {
            // This needs the host object, which exists only between InitializeZenmeRix and the
            // reference cleanup in FinalizeZenmeRix.
            ApplicationObject.ItemOperations.Navigate(aURL, vsNavigateOptions.vsNavigateOptionsDefault);
        }

        /// <summary>
        /// These internal raisers invoke an event only when a handler is attached. Loaded and
        /// Unloading receive just their event arguments, while BeforeLoaded gets a null sender and
        /// EventArgs.Empty. A handler that throws propagates straight to the caller of the raiser.
        /// </summary>
        internal static void OnLoaded(ZenmeRixLoadedEventArgs ea)
        {
            if (Loaded != null)
                Loaded(ea);
        }

        internal static void OnBeforeLoaded()
        {
            if (BeforeLoaded != null)
                BeforeLoaded(null, EventArgs.Empty);
        }

        internal static void OnUnloading(ZenmeRixUnloadingEventArgs ea)
        {
            if (Unloading != null) Unloading(ea);
        }

        /// <summary>
        /// Stores the new load state and returns the one it replaced, so a caller can put it back
        /// later. Unlike the CodeRushState methods, it raises no event and leaves _CurrentState
        /// alone. Example: with Loaded stored, ChangeLoadState(Unloading) returns Loaded, and
        /// IsUnloading then becomes true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ZenmeRixLoadState ChangeLoadState(ZenmeRixLoadState newState)
        {
            ZenmeRixLoadState result = _LoadState;
            _LoadState = newState;            
            return result;
        }

        /// <summary>
        /// ORs the given bits into the current flags and keeps all others. The change event fires
        /// even when those bits were already set and the value did not change.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void AddState(CodeRushState state, CodeRushStateCause cause)
        {
            CodeRushState oldState = _CurrentState;
            _CurrentState |= state;
            EventNexus.OnCodeRushStateChanged(oldState, _CurrentState, cause);
        }

        /// <summary>
        /// Replaces the whole flag set instead of combining with it, so any bit not in newState is
        /// dropped. For example, moving from Unloaded|Initialized to Initialized loses the Unloaded
        /// bit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ChangeState(CodeRushState newState, CodeRushStateCause cause)
        {
            CodeRushState oldState = _CurrentState;
            _CurrentState = newState;
            EventNexus.OnCodeRushStateChanged(oldState, newState, cause);
        }

        /// <summary>
        /// Clears just the given bits by ANDing with their complement. Clearing a bit that is not
        /// set leaves the value equal but still raises the event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void RemoveState(CodeRushState state, CodeRushStateCause cause)
        {
            CodeRushState oldState = _CurrentState;
            _CurrentState &= ~state;
            EventNexus.OnCodeRushStateChanged(oldState, _CurrentState, cause);
        }

        /// <summary>
        /// Adds before it removes, so a bit passed in both arguments ends up cleared. For example,
        /// adding Initialized while removing Initialized|Initializing leaves neither bit set. One
        /// event covers both steps and reports the state from before the add and after the remove.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void UpdateState(CodeRushState stateToAdd, CodeRushState stateToRemove, CodeRushStateCause cause)
        {
            CodeRushState oldState = _CurrentState;
            _CurrentState |= stateToAdd;
            _CurrentState &= ~stateToRemove;
            // This is an equality test, not a bit test: Unloaded alone resets the auto-load flag,
            // while a combined value such as Unloaded|Finalized does not match and leaves it set.
            // None of the UpdateState calls in InitializeZenmeRix or FinalizeZenmeRix pass
            // Unloaded, so they never reset it.
            if (stateToAdd == CodeRushState.Unloaded)
                _LoadedAsAutoLoadContext = false;
            EventNexus.OnCodeRushStateChanged(oldState, _CurrentState, cause);
        }

        /// <summary>
        /// The six methods from here to UnHookVCProjectEvents forward to monitor fields without any
        /// check. They therefore need SetupMonitorManager to have run, and after CleanUpReferences
        /// has cleared those fields the call throws NullReferenceException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DisableIdleTimer()
        {
            EditorIdleMonitor.DisableIdleTimer();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ResumeIdleTimer()
        {
            EditorIdleMonitor.ResumeIdleTimer();
        }

        /// <summary>
        /// The switch goes straight to the monitor's own Disable and Enable; this class keeps no
        /// count or flag, so matching disable and enable calls is up to the callers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DisableNavigationMonitor()
        {
            NavigationMonitor.Disable();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EnableNavigationMonitor()
        {
            NavigationMonitor.Enable();
        }

        /// <summary>
        /// Forwarded to the VC project engine events monitor; nothing in this class records whether
        /// the events are currently hooked, so calling either method twice is handled only by the
        /// monitor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void HookVCProjectEvents()
        {
            VCProjectEngineEventsMonitor.HookEvents();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void UnHookVCProjectEvents()
        {
            VCProjectEngineEventsMonitor.UnHookEvents();
        }
        
        #region Initialize and Finalize

        /// <summary>
        /// The checks run in this order and throw before any state changes: null host object,
        /// Initialized already set, missing monitor manager, missing service manager. Starting from
        /// the initial flags, a successful run moves from Unloaded|Finalized to
        /// Unloaded|Initializing and then to Unloaded|Initialized; the Unloaded bit is never
        /// touched here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void InitializeZenmeRix(DTE applicationObject, CodeRushStateCause state)
        {
            if (applicationObject == null)
                throw new ArgumentNullException("applicationObject");
            // Only the Initialized bit is tested, so this check does not reject a call made while
            // just Initializing is set.
            if (Initialized)
                throw new ZenmeRixException("ZenmeRix cannot be initialized because it already is.");
            // Both managers must be set up first: SetupMonitorManager and SetupServiceManager fill
            // these fields, and FinalizeZenmeRix clears them, so every later initialization needs
            // both setup calls again.
            if (_Monitors == null)
                throw new ZenmeRixException("ZenmeRix cannot be initialized because its MonitorManager has not been set.");
            if (_Services == null)
                throw new ZenmeRixException("ZenmeRix cannot be initialized because its ServiceManager has not been set.");
            // The timer is stopped and logged in the finally block, so the elapsed time is written
            // whether initialization succeeds or throws.
            HighResolutionTimer timer = new HighResolutionTimer(true);
            Diagnostics.LogBase<Log>.Send("Initializing ZenmeRix...");
            try
            {
                InitializeCause c;
                // Host maps to AppStartup; User, or any other cause value, maps to
                // PlugInInstalled.
                if (state == CodeRushStateCause.Host)
                    c = InitializeCause.AppStartup;
                else
                    c = InitializeCause.PlugInInstalled;
                // The state moves to Initializing before the host object is stored and before the
                // managers run, so state-change handlers already see Initializing for the whole
                // setup.
                UpdateState(CodeRushState.Initializing, CodeRushState.Finalized, state);
                _ApplicationObject = applicationObject;
                // The version text comes from _VSSettings, which SetupServiceManager created, so
                // the error text from VisualStudioVersionText appears only if that field was
                // cleared or never set.
                Diagnostics.LogBase<Log>.SendMsg("Running in {0}", VisualStudioVersionText);                
                // Monitors are initialized before services here, and finalized after them in
                // FinalizeZenmeRix, so services always run inside the span in which the monitors are
                // live.
                _Monitors.InitializeAll(c);
                _Services.InitializeAll(c);
                // This line is reached only if both managers return normally. On an exception the
                // catch logs and rethrows without touching the flags, so Initializing stays set
                // and Initialized clear, and a later call passes the Initialized check.
                UpdateState(CodeRushState.Initialized, CodeRushState.Initializing, state);
            }
            catch (Exception e)
            {
                Diagnostics.LogBase<Log>.SendException("An exception occurred while initializing the ZenmeRix.", e);
                throw;
            }
            finally
            {
                timer.Stop();
                Diagnostics.LogBase<Log>.SendMsg("Initializing ZenmeRix - {0}", timer);
            }
        }

        /// <summary>
        /// Requires the Initialized bit, so a second finalize, or one without a successful
        /// initialize, throws. The state stays Finalizing until the references are cleared, so the
        /// handlers of the last change event already find the cleared properties returning null.
        /// There is no finally block here, so a throw from a manager leaves Finalizing set with
        /// every reference still in place.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void FinalizeZenmeRix(ext_DisconnectMode disconnectMode)
        {
            if (!Initialized)
                throw new ZenmeRixException("ZenmeRix cannot be finalized because it isn't initialized.");
            Diagnostics.LogBase<Log>.Send("Finalizing ZenmeRix...");
            try
            {
                CodeRushStateCause state;
                FinalizeCause cause;
                // ext_dm_HostShutdown gives Host and AppShutdown; ext_dm_UserClosed, or any other
                // disconnect mode, gives User and PlugInUninstalled.
                if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown)
                {
                    state = CodeRushStateCause.Host;
                    cause = FinalizeCause.AppShutdown;
                }
                else
                {
                    state = CodeRushStateCause.User;
                    cause = FinalizeCause.PlugInUninstalled;
                }
                // Clearing Initialized here is what lets InitializeZenmeRix run again later, and
                // it also makes this method's own check reject a second finalize started while
                // this one runs.
                UpdateState(CodeRushState.Finalizing, CodeRushState.Initialized, state);
                _Services.FinalizeAll(cause);
                _Monitors.FinalizeAll(cause);
                CleanUpReferences();
                // Traced from Unloaded|Initialized: Finalizing is added and Initialized removed,
                // then Finalized is added and Finalizing removed, which ends at
                // Unloaded|Finalized, the same flags the class starts with.
                UpdateState(CodeRushState.Finalized, CodeRushState.Finalizing, state);
            }
            catch (Exception e)
            {
                Diagnostics.LogBase<Log>.SendException("An exception occurred while finalizing the ZenmeRix.", e);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Each call creates new instances of all eleven monitors and adds them, in the order
        /// written, to the manager passed in, overwriting the fields whatever the current state is.
        /// The IDE monitor comes first and the VC project engine events monitor last.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetupMonitorManager(MonitorManager manager)
        {
            // A null manager is rejected before _Monitors changes, so the earlier manager and
            // monitors stay in place.
            if (manager == null) throw new ArgumentNullException("manager");

            _Monitors = manager;

            _IDEMonitor = new IDEMonitor();
            _Monitors.Add(_IDEMonitor);

            _SolutionMonitor = new SolutionMonitor();
            _Monitors.Add(_SolutionMonitor);

            _EventMonitor = new EventMonitor();
            _Monitors.Add(_EventMonitor);

            _ClipboardMonitor = new ClipboardMonitor();
            _Monitors.Add(_ClipboardMonitor);

            _NavigationMonitor = new NavigationMonitor();
            _Monitors.Add(_NavigationMonitor);

            _IncrementalSearchMonitor = new IncrementalSearchMonitor();
            _Monitors.Add(_IncrementalSearchMonitor);

            _UndoMonitor = new UndoMonitor();
            _Monitors.Add(_UndoMonitor);

            _EditorIdleMonitor = new EditorIdleMonitor();
            _Monitors.Add(_EditorIdleMonitor);

            _HookMonitor = new HookMonitor();
            _Monitors.Add(_HookMonitor);

            _SourceModelMonitor = new SourceModelMonitor();
            _Monitors.Add(_SourceModelMonitor);

            _VCProjectEngineEventsMonitor = new VCProjectEngineEventsMonitor();
            _Monitors.Add(_VCProjectEngineEventsMonitor);
        }

        /// <summary>
        /// Stores the manager and creates one instance per service, adding each to the manager in
        /// the sequence below. InterfaceRegistration and GlobalConstants are added first and the
        /// NuGet service last. _VSSettings is assigned here, so VisualStudioVersionText returns a
        /// real version from this call on.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetupServiceManager(ServiceManager manager)
        {
            // A null manager throws before _Services or any service field is replaced.
            if (manager == null) throw new ArgumentNullException("manager");

            _Services = manager;

            _Interfaces = new InterfaceRegistration();
            _Services.Add(_Interfaces);

            _Constants = new GlobalConstants();
            _Services.Add(_Constants);

            _Serialization = new SerializationServices();
            _Services.Add(_Serialization);

            _IDE = new IDEServices();
            _Services.Add(_IDE);

            _TextViews = new TextViewServices();
            _Services.Add(_TextViews);

            _TextBuffers = new TextBufferService();
            _Services.Add(_TextBuffers);

            _Documents = new DocumentServices();
            _Services.Add(_Documents);

            _VSSettings = new VSSettingsServices();
            _Services.Add(_VSSettings);

            _Editor = new EditorServices();
            _Services.Add(_Editor);

            _Caret = new CaretServices();
            _Services.Add(_Caret);

            _Color = new ColorServices();
            _Services.Add(_Color);

            _Options = new OptionsServices();
            _Services.Add(_Options);

            _ViewPane = new ViewPaneServices();
            _Services.Add(_ViewPane);

            _Language = new LanguageServices();
            _Services.Add(_Language);

            _MultiSelect = new MultiSelect.MultiSelectServices();
            _Services.Add(_MultiSelect);

            _SourceModel = new SourceModelServices();
            _Services.Add(_SourceModel);

            _SmartTags = new SmartTagServices();
            _Services.Add(_SmartTags);

            _Markers = new MarkerServices();
            _Services.Add(_Markers);

            _Assembly = new AssemblyServices();
            _Services.Add(_Assembly);

            _Version = new VersionServices();
            _Services.Add(_Version);

            _Selection = new SelectionServices();
            _Services.Add(_Selection);

            _Reflection = new ReflectionServices();
            _Services.Add(_Reflection);

            _Key = new KeyboardServices();
            _Services.Add(_Key);

            _Clipboard = new ClipboardServices();
            _Services.Add(_Clipboard);

            _UndoStack = new UndoServices();
            _Services.Add(_UndoStack);

            _Command = new CommandServices();
            _Services.Add(_Command);

            _Outline = new OutliningServices();
            _Services.Add(_Outline);

            _CodeStyle = new CodeStyleServices();
            _Services.Add(_CodeStyle);

            _StrUtil = new StringServices();
            _Services.Add(_StrUtil);

            _Graphics = new GraphicServices();
            _Services.Add(_Graphics);

            _Wizards = new WizardsServices();
            _Services.Add(_Wizards);

            _Menus = new MenuServices();
            _Services.Add(_Menus);

            _ToolWindows = new ToolWindowsServices();
            _Services.Add(_ToolWindows);

            _Intellassist = new IntellassistServices();
            _Services.Add(_Intellassist);

            _Intellisense = new IntellisenseServices();
            _Services.Add(_Intellisense);

            _RegEx = new RegExServices();
            _Services.Add(_RegEx);

            _Resources = new Resources();
            _Services.Add(_Resources);

            _Strings = new StringProviderServices();
            _Services.Add(_Strings);

            _DynamicLists = new DynamicListProviderServices();
            _Services.Add(_DynamicLists);

            _ActionHint = new ActionHintServices();
            _Services.Add(_ActionHint);

            _BigHint = new BigHintServices();
            _Services.Add(_BigHint);

            _Designer = new DesignerServices();
            _Services.Add(_Designer);

            _Windows = new WindowsServices();
            _Services.Add(_Windows);

            _Breakpoint = new BreakpointServices();
            _Services.Add(_Breakpoint);

            _Location = new LocationServices();
            _Services.Add(_Location);

            _Solution = new SolutionServices();
            _Services.Add(_Solution);

            _ProjectItems = new ProjectItemServices();
            _Services.Add(_ProjectItems);

            _Project = new ProjectServices();
            _Services.Add(_Project);

            _File = new FileServices();
            _Services.Add(_File);

            _PlugInExtensions = new PlugInExtensionServices();
            _Services.Add(_PlugInExtensions);

            _Profiling = new ProfilingServices();
            _Services.Add(_Profiling);

            _Context = new ContextServices();
            _Services.Add(_Context);

            _TextExpansions = new TextExpansionServices();
            _Services.Add(_TextExpansions);

            _Templates = new TemplateServices();
            _Services.Add(_Templates);

            _Hints = new HintServices();
            _Services.Add(_Hints);

            _History = new HistoryServices();
            _Services.Add(_History);

            _Dialogs = new DialogServices();
            _Services.Add(_Dialogs);

            _Test = new TestServices();
            _Services.Add(_Test);

            _Refactoring = new RefactoringServices();
            _Services.Add(_Refactoring);

            _ConfirmChanges = new Replacement.ConfirmChangesService();
            _Services.Add(_ConfirmChanges);

            _CodeEditor = new CodeEditorServices();
            _Services.Add(_CodeEditor);

            _States = new StateServices();
            _Services.Add(_States);

            _Debugger = new DebuggerServices();
            _Services.Add(_Debugger);

            _DebugVisualizer = new DebugVisualizerServices();
            _Services.Add(_DebugVisualizer);

            _Decompiler = new DecompilerServices();
            _Services.Add(_Decompiler);

            _NamespaceImport = new NamespaceImportService();
            _Services.Add(_NamespaceImport);

            _TextFields = new TextFieldServices();
            _Services.Add(_TextFields);

            _LinkedIdentifiers = new LinkedIdentifierServices();
            _Services.Add(_LinkedIdentifiers);

            _EditPoints = new EditPointServices();
            _Services.Add(_EditPoints);

            _TextCommands = new TextCommandServices();
            _Services.Add(_TextCommands);

            _Synchronization = new SynchronizationService();
            _Services.Add(_Synchronization);

            // The action collection is added to the same manager as the services, so it goes
            // through the service manager's InitializeAll and FinalizeAll with them.
            _Actions = new ActionCollection();
            _Services.Add(_Actions);

            // This is the one instance in this method not passed to _Services.Add, so the service
            // manager never receives it; it is still reachable through the GUIDs property.
            _GUIDs = new GUIDsServices();

            _XPO = new XPOServices();
            _Services.Add(_XPO);

            _Navigation = new NavigationServices();
            _Services.Add(_Navigation);

            _Content = new ContentServices();
            _Services.Add(_Content);

            _Contract = new ContractServices();
            _Services.Add(_Contract);

            _Criteria = new CriteriaServices();
            _Services.Add(_Criteria);

            _CodeMod = new CodeModServices();
            _Services.Add(_CodeMod);

            _Issues = new IssueServices();
            _Services.Add(_Issues);

            _Feature = new FeatureService();
            _Services.Add(_Feature);

            _ProgressService = new ProgressService();
            _Services.Add(_ProgressService);

            _UnitTestService = new Testing.UnitTestService();
            _Services.Add(_UnitTestService);

            _Adornments = new AdornmentServices();
            _Services.Add(_Adornments);

            _Achievements = new AchievementServices();
            _Services.Add(_Achievements);

            _Margins = new MarginServices();
            _Services.Add(_Margins);

            _TextClassification = new TextClassificationServices();
            _Services.Add(_TextClassification);

            _ThirdPartyExtensions = new ThirdPartyExtensionsService();
            _Services.Add(_ThirdPartyExtensions);

            _TypeInitializers = new TypeInitializersProviderServices();
            _Services.Add(_TypeInitializers);

            _Searchers = new SearcherServices();
            _Services.Add(_Searchers);

            _Sharing = new Sharing.SharingServices();
            _Services.Add(_Sharing);

            _StatusBar = new StatusBarServices();
            _Services.Add(_StatusBar);

            _Build = new BuildServices();
            _Services.Add(_Build);

            _QuickLaunchIntegration = new QuickLaunch.QuickLaunchIntegrationService();
            _Services.Add(_QuickLaunchIntegration);

            _IntelliRush = new IntelliRushServices();
            _Services.Add(_IntelliRush);

            _NuGet = new NuGet.NuGetServices();
            _Services.Add(_NuGet);
        }



        /// <summary>
        /// Accepts one engine at a time: a second call before UnregisterLoaderEngine throws
        /// InvalidOperationException. The engine is stored and handed to the parser before the
        /// service manager is told about it, so SetupServiceManager must have run first, or the
        /// last line meets a null _Services and throws NullReferenceException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void RegisterLoaderEngine(ILoaderEngine engine)
        {
            if (engine == null) throw new ArgumentNullException("engine");
            if (_LoaderEngine != null) throw new InvalidOperationException("ZenmeRix loader engine is already registered.");

            _LoaderEngine = engine;
            StructuralParser.ParserServices.RegisterLoaderService(_LoaderEngine);
            _Services.LoaderEngineRegistered();
        }

        /// <summary>
        /// Runs whether or not an engine is registered: it unregisters the parser's loader service
        /// and clears the field, after which RegisterLoaderEngine accepts a new engine. The service
        /// manager is not notified here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void UnregisterLoaderEngine()
        {
            ParserServices.UnregisterLoaderService();
            _LoaderEngine = null;
        }

        #region Properties

        /// <summary>
        /// Returns the raw flag set; test single bits with a mask, because values such as
        /// Unloaded|Initialized combine several.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static CodeRushState CurrentState { get { return CodeRush._CurrentState; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static EnvDTE.DTE ApplicationObject { get { return CodeRush._ApplicationObject; } }

        /// <summary>
        /// A bit test, so this stays false while only Initializing or Finalizing is set, and it
        /// does not depend on the separate load state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Initialized { get { return (CodeRush._CurrentState & CodeRushState.Initialized) == CodeRushState.Initialized; } }

        /// <summary>
        /// These four compare _LoadState for equality, so they follow ChangeLoadState alone and
        /// ignore the CodeRushState flags, including that set's own Unloaded bit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsLoaded { get { return CodeRush._LoadState == ZenmeRixLoadState.Loaded; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsLoading { get { return CodeRush._LoadState == ZenmeRixLoadState.Loading; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsUnloaded { get { return CodeRush._LoadState == ZenmeRixLoadState.Unloaded; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsUnloading { get { return CodeRush._LoadState == ZenmeRixLoadState.Unloading; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ILoaderEngine LoaderEngine { get { return _LoaderEngine; } }

        /// <summary>
        /// Anyone can write this. UpdateState clears it only when the added flags equal Unloaded,
        /// and nothing else in this class reads or resets it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool LoadedAsAutoLoadContext
        {
            get { return _LoadedAsAutoLoadContext; }
            set { _LoadedAsAutoLoadContext = value; }
        }
        #endregion

        #region Event Handler Monitors

        /// <summary>
        /// Raised only through the internal OnLoaded, OnBeforeLoaded and OnUnloading methods, which
        /// invoke the delegate directly.
        /// </summary>
        public static event ZenmeRixLoadedEventHandler Loaded;
        public static event EventHandler BeforeLoaded;
        public static event ZenmeRixUnloadingEventHandler Unloading;

        #endregion

        /// <summary>
        /// Like the properties that follow, this returns the field as it stands: null before
        /// SetupServiceManager, and null again after FinalizeZenmeRix for the fields
        /// CleanUpReferences clears.
        /// </summary>
        public static ActionCollection Actions { get { return CodeRush._Actions; } }

        /// <summary>
        /// The monitor accessors are internal, so code outside this assembly reaches monitors only
        /// through public forwarding methods such as DisableIdleTimer and HookVCProjectEvents.
        /// </summary>
        internal static ClipboardMonitor ClipboardMonitor { get { return CodeRush._ClipboardMonitor; } }
        internal static EditorIdleMonitor EditorIdleMonitor { get { return CodeRush._EditorIdleMonitor; } }
        internal static EventMonitor EventMonitor { get { return CodeRush._EventMonitor; } }
        internal static HookMonitor HookMonitor { get { return CodeRush._HookMonitor; } }
        internal static IDEMonitor IDEMonitor { get { return CodeRush._IDEMonitor; } }
        internal static IncrementalSearchMonitor IncrementalSearchMonitor { get { return CodeRush._IncrementalSearchMonitor; } }
        internal static NavigationMonitor NavigationMonitor { get { return CodeRush._NavigationMonitor; } }
        internal static UndoMonitor UndoMonitor { get { return CodeRush._UndoMonitor; } }
        internal static SourceModelMonitor SourceModelMonitor { get { return CodeRush._SourceModelMonitor; } }
        internal static VCProjectEngineEventsMonitor VCProjectEngineEventsMonitor { get { return CodeRush._VCProjectEngineEventsMonitor; } }

        public static ActionHintServices ActionHint { get { return CodeRush._ActionHint; } }

        /// <summary>
        /// EditorBrowsable with Never hides a member from IntelliSense lists in other assemblies,
        /// but it stays public and callable; the same applies to the other members marked this way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static AssemblyServices Assembly { get { return CodeRush._Assembly; } }

        public static BigHintServices BigHint { get { return CodeRush._BigHint; } }

        public static BreakpointServices Breakpoint { get { return CodeRush._Breakpoint; } }

        public static BuildServices Build { get { return _Build; } }

        public static CaretServices Caret { get { return CodeRush._Caret; } }

        public static ClipboardServices Clipboard { get { return CodeRush._Clipboard; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static CodeEditorServices CodeEditor { get { return CodeRush._CodeEditor; } }

        public static CodeModServices CodeMod { get { return CodeRush._CodeMod; } }

        /// <summary>
        /// Typed as ICodeStyleServices rather than the field's own type, so callers see only that
        /// type's members; TextBuffers, XPO and UnitTests expose their fields the same way.
        /// </summary>
        public static ICodeStyleServices CodeStyle { get { return CodeRush._CodeStyle; } }

        public static ColorServices Color { get { return CodeRush._Color; } }

        public static CommandServices Command { get { return CodeRush._Command; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static GlobalConstants Constants { get { return CodeRush._Constants; } }

        public static ContentServices Content { get { return CodeRush._Content; } }

        public static ContractServices Contract { get { return CodeRush._Contract; } }

        public static CriteriaServices Criteria { get { return CodeRush._Criteria; } }

        public static ContextServices Context { get { return CodeRush._Context; } }

        public static DebuggerServices Debugger { get { return CodeRush._Debugger; } }

        public static DebugVisualizerServices DebugVisualizer { get { return CodeRush._DebugVisualizer; } }

        public static DecompilerServices Decompiler { get { return _Decompiler; } }

        public static DesignerServices Designer { get { return CodeRush._Designer; } }

        /// <summary>
        /// This is the only service property with a setter. Assigning replaces the instance the
        /// getter returns, but the new object is not added to _Services, and the next
        /// SetupServiceManager or CleanUpReferences overwrites it.
        /// </summary>
        public static DialogServices Dialogs
        {
            get { return CodeRush._Dialogs; }
            set { _Dialogs = value; }
        }

        public static ITextBufferService TextBuffers { get { return CodeRush._TextBuffers; } }

        public static DocumentServices Documents { get { return CodeRush._Documents; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DynamicListProviderServices DynamicLists { get { return CodeRush._DynamicLists; } }

        public static EditorServices Editor { get { return CodeRush._Editor; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static EditPointServices EditPoints { get { return CodeRush._EditPoints; } }

        public static FileServices File { get { return CodeRush._File; } }

        public static GraphicServices Graphics { get { return CodeRush._Graphics; } }

        /// <summary>
        /// Provides predefined commonly used GUIDs relevant to ZenmeRix.
        /// </summary>
        /// <seealso cref="GUIDsServices">GUIDsServices</seealso>
        public static GUIDsServices GUIDs { get { return CodeRush._GUIDs; } }

        public static HintServices Hints { get { return CodeRush._Hints; } }

        public static HistoryServices History { get { return CodeRush._History; } }

        public static IDEServices IDE { get { return CodeRush._IDE; } }

        public static NamespaceImportService NamespaceImport { get { return CodeRush._NamespaceImport; } }

        public static IntellassistServices Intellassist { get { return CodeRush._Intellassist; } }

        public static IntellisenseServices Intellisense { get { return CodeRush._Intellisense; } }

        public static IntelliRushServices IntelliRush { get { return CodeRush._IntelliRush; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static InterfaceRegistration Interfaces { get { return CodeRush._Interfaces; } }

        public static KeyboardServices Key { get { return CodeRush._Key; } }

        public static LanguageServices Language { get { return CodeRush._Language; } }

        public static LinkedIdentifierServices LinkedIdentifiers { get { return CodeRush._LinkedIdentifiers; } }

        public static LocationServices Location { get { return CodeRush._Location; } }

        public static MarkerServices Markers { get { return CodeRush._Markers; } }

        /// <summary>
        /// Provides services for managing ZenmeRix's menu.
        /// </summary>
        public static MenuServices Menus { get { return CodeRush._Menus; } }

        public static MultiSelect.MultiSelectServices MultiSelect { get { return CodeRush._MultiSelect; } }

        /// <summary>
        /// Gets ZenmeRix's options manager so you can set and access ZenmeRix's Options.
        /// </summary>
        public static OptionsServices Options { get { return CodeRush._Options; } }

        public static OutliningServices Outline { get { return CodeRush._Outline; } }

        public static PlugInExtensionServices PlugInExtensions { get { return CodeRush._PlugInExtensions; } }

        public static ProjectServices Project { get { return CodeRush._Project; } }

        public static ProfilingServices Profiling { get { return CodeRush._Profiling; } }

        public static ProjectItemServices ProjectItems { get { return CodeRush._ProjectItems; } }

        public static RefactoringServices Refactoring { get { return CodeRush._Refactoring; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Replacement.ConfirmChangesService ConfirmChanges { get { return CodeRush._ConfirmChanges; } }

        public static ReflectionServices Reflection { get { return CodeRush._Reflection; } }

        public static RegExServices RegEx { get { return CodeRush._RegEx; } }

        public static Resources Resources { get { return CodeRush._Resources; } }

        public static SelectionServices Selection { get { return CodeRush._Selection; } }

        public static SerializationServices Serialization { get { return CodeRush._Serialization; } }

        public static SmartTagServices SmartTags { get { return CodeRush._SmartTags; } }

        public static SolutionServices Solution { get { return CodeRush._Solution; } }

        /// <summary>
        /// Named Source, though it returns the _SourceModel field.
        /// </summary>
        public static SourceModelServices Source { get { return CodeRush._SourceModel; } }

        public static StateServices States { get { return CodeRush._States; } }

        public static StringProviderServices Strings { get { return CodeRush._Strings; } }

        public static StringServices StrUtil { get { return CodeRush._StrUtil; } }

        public static SynchronizationService Synchronization { get { return CodeRush._Synchronization; } }

        public static TemplateServices Templates { get { return CodeRush._Templates; } }

        public static TestServices Test { get { return CodeRush._Test; } }

        public static TextCommandServices TextCommands { get { return CodeRush._TextCommands; } }

        public static TextExpansionServices TextExpansions { get { return CodeRush._TextExpansions; } }

        public static TextFieldServices TextFields { get { return CodeRush._TextFields; } }

        public static TextViewServices TextViews { get { return CodeRush._TextViews; } }

        public static ThirdPartyExtensionsService ThirdPartyExtensions { get { return CodeRush._ThirdPartyExtensions; } }

        public static ToolWindowsServices ToolWindows { get { return CodeRush._ToolWindows; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static TypeInitializersProviderServices TypeInitializers { get { return CodeRush._TypeInitializers; } }

        public static UndoServices UndoStack { get { return CodeRush._UndoStack; } }

        public static VersionServices Version { get { return CodeRush._Version; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ViewPaneServices ViewPane { get { return CodeRush._ViewPane; } }

        /// <summary>
        /// VisualStudioVersionText tests this same field for null before reading the version from
        /// it.
        /// </summary>
        public static VSSettingsServices VSSettings { get { return CodeRush._VSSettings; } }

        public static WindowsServices Windows { get { return CodeRush._Windows; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static WizardsServices Wizards { get { return CodeRush._Wizards; } }

        public static IXPOServices XPO { get { return CodeRush._XPO; } }

        public static NavigationServices Navigation { get { return _Navigation; } }

        public static IssueServices Issues { get { return _Issues; } }

        public static FeatureService Feature { get { return _Feature; } }

        /// <summary>
        /// Obsolete alias; it and Progress return the same _ProgressService field, so moving
        /// callers to Progress changes nothing at run time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use Progress instead.")]
        public static ProgressService ProgressService { get { return _ProgressService; } }

        public static ProgressService Progress { get { return _ProgressService; } }

        /// <summary>
        /// Exposes _UnitTestService through the IUnitTestServiceEngine type rather than its
        /// concrete type.
        /// </summary>
        public static Testing.IUnitTestServiceEngine UnitTests { get { return _UnitTestService; } }

        public static AdornmentServices Adornments { get { return _Adornments; } }

        public static AchievementServices Achievements { get { return _Achievements; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MarginServices Margins { get { return _Margins; } }

        public static TextClassificationServices TextClassification { get { return _TextClassification; } }

        public static SearcherServices Searchers { get { return _Searchers; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Sharing.SharingServices Sharing { get { return _Sharing; } }

        public static StatusBarServices StatusBar { get { return _StatusBar; } }

        public static NuGet.NuGetServices NuGet { get { return _NuGet; } }

        #region 14.2 Deprecation Members
        /// <summary>
        /// Document reads _Documents directly, while Marker, Menu and State go through Markers,
        /// Menus and States, so each alias always returns the same object as its replacement
        /// property.
        /// </summary>
        [Obsolete("Use CodeRush.Documents")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DocumentServices Document { get { return _Documents; } }

        [Obsolete("Use CodeRush.Markers")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MarkerServices Marker { get { return Markers; } }

        [Obsolete("Use Menus instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MenuServices Menu { get { return Menus; } }

        [Obsolete("Use CodeRush.States")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static StateServices State { get { return States; } }
        #endregion
    }
}
