/*
 * Two services are defined here. IntellassistServices forwards Cancel, Suspend, Resume and the
 * Active and Suspended queries to one static engine slot, and reports an idle state when that slot
 * is empty. InterfaceRegistration receives engine implementations, stores each in a static
 * Engine-style property on a matching services class, and then registers a service name with
 * CodeRush.LoaderEngine. Its Unregister methods null those slots, and FinalizeService clears ten
 * of them at shutdown. All state is held in static properties, so every instance of either class
 * sees the same engines.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core
{
    public sealed class IntellassistServices : Service, IIntellassistEngine
    {
        /// <summary>
        /// Static backing store for the Intellassist engine, so every IntellassistServices instance
        /// forwards to the same engine; null means no engine is registered.
        /// </summary>
        private static IIntellassistEngine _Engine;
        /// <summary>
        /// The setter accepts null at any time but rejects a non-null value while one is already
        /// stored, even the same instance. For example, registering A and then B throws, while
        /// registering A, unregistering, and then registering B succeeds.
        /// </summary>
        internal static IIntellassistEngine Engine
        {
            get { return _Engine; }
            set
            {
                // Both sides must be non-null to throw, so clearing the slot, or clearing it again
                // when it is already empty, never fails.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("IntellassistServices.Engine is already set.");

                _Engine = value;
            }
        }

        /// <summary>
        /// The constructor is internal, so instances can only be created inside this assembly.
        /// </summary>
        internal IntellassistServices()
            : base()
        { }
        /// <summary>
        /// The same string "Intellassist" is passed to RegisterDemandableItem when an engine is
        /// registered below.
        /// </summary>
        protected internal override string Name
        {
            get { return "Intellassist"; }
        }
        /// <summary>
        /// This guard lets every forwarding member below act as a no-op, instead of dereferencing
        /// null, when no engine is present.
        /// </summary>
        private bool EngineValid
        {
            get { return _Engine != null; }
        }
        /// <summary>
        /// Cancel does nothing when no engine is registered, so callers need not check first;
        /// Suspend and Resume follow the same pattern.
        /// </summary>
        public void Cancel()
        {
            if (EngineValid)
                _Engine.Cancel();
        }
        public void Suspend()
        {
            if (EngineValid)
                _Engine.Suspend();
        }
        public void Resume()
        {
            if (EngineValid)
                _Engine.Resume();
        }
        /// <summary>
        /// The &amp;&amp; short-circuit reports false without touching _Engine when the slot is
        /// empty, so "no engine" and "engine inactive" look the same to callers.
        /// </summary>
        public bool Active
        {
            get
            {
                return EngineValid && _Engine.Active;
            }
        }
        /// <summary>
        /// As with Active, a missing engine reads as not suspended.
        /// </summary>
        public bool Suspended
        {
            get
            {
                return EngineValid && _Engine.Suspended;
            }
        }
        /// <summary>
        /// IsActive is hidden from editor completion and marked obsolete; it returns exactly what
        /// Active returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Use CodeRush.Intellassist.Active")]
        public bool IsActive
        {
            get
            {
                return Active;
            }
        }
    }

    /// <summary>
    /// This class is hidden from editor completion and can only be constructed inside this
    /// assembly. It is the single place where engine implementations are attached to the static
    /// service slots.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class InterfaceRegistration : Service
    {
        internal InterfaceRegistration()
            : base()
        { }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            HintServices.Engine = null;
            IntellassistServices.Engine = null;
            LinkedIdentifierServices.Engine = null;
            MarkerServices.Engine = null;
            TextExpansionServices.Engine = null;
            TemplateServices.Engine = null;
            KeyboardServices.Engine = null;
            DialogServices.Engine = null;
            RegExServices.Engine = null;
            CodeStyleServices.Engine = null;
        }
        protected internal override string Name
        {
            get { return "Interfaces"; }
        }

        #region Element Extensibility
        /// <summary>
        /// Each Register method follows the same two steps: it stores the engine in its static
        /// slot, then registers a service name with the loader. Because of that order, the slot is
        /// already filled when the name is registered.
        /// </summary>
        public void RegisterCodeStyleEngine(DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices engine)
        {
            CodeStyleServices.Engine = engine;
            // The name passed to the loader is chosen per method and does not always match the
            // method name; for example, the shortcut engine uses "Key" and the feature engine uses
            // "FeatureUI".
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "CodeStyle");
        }
        public void RegisterDialogEngine(IDialogEngine engine)
        {
            DialogServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Dialogs");
        }
        public void RegisterDecompilerEngine(IDecompilerEngine engine)
        {
            DecompilerServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Decompiler");
        }
        public void RegisterNamespaceImportEngine(DevExpress.CodeRush.StructuralParser.INamespaceImportService engine)
        {
            NamespaceImportService.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "NamespaceImport");
        }
        public void RegisterDebugVisualizerEngine(IDebugVisualizerEngine engine)
        {
            DebugVisualizerServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "DebugVisualizer");
        }
        public void RegisterExpansionEngine(ITextExpansionEngine engine)
        {
            TextExpansionServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Expansions");
        }
        public void RegisterHintingEngine(IHintingEngine engine)
        {
            HintServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Hinting");
        }
        public void RegisterIntellassistEngine(IIntellassistEngine engine)
        {
            // If an Intellassist engine is already registered, the setter throws here, before
            // RegisterDemandableItem runs, so the loader is not told about the name a second time.
            IntellassistServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Intellassist");
        }
        public void RegisterIntellisenseEngine(IIntellisenseEngine engine)
        {
            IntellisenseServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Intellisense");
        }
        public void RegisterIncrementalParserEngine(IIncrementalParserEngine engine)
        {
            // The incremental parser has no services class of its own here; it is stored in
            // LanguageServices.IncParserEngine.
            LanguageServices.IncParserEngine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "IncrementalParser");
        }
        public void RegisterLinkedIdentifierEngine(ILinkedIdentifierEngine engine)
        {
            LinkedIdentifierServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "LinkedIdentifiers");
        }
        public void RegisterAchievementEngine(DevExpress.ZenmeRix.Achievements.IAchievementEngine engine)
        {
            DevExpress.ZenmeRix.Achievements.AchievementServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Achievements");
        }        
        public void RegisterCriteriaEngine(DevExpress.ZenmeRix.Achievements.ICriteriaEngine engine)
        {
            // The criteria engine shares the Achievements namespace with the achievement engine
            // but fills a separate slot, CriteriaServices.Engine, under the name "Criteria".
            DevExpress.ZenmeRix.Achievements.CriteriaServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Criteria");
        }

        public void RegisterTextFieldEngine(ITextFieldEngine engine)
        {
            TextFieldServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "TextFields");
        }
        public void RegisterTestRunnerEngine(ITestRunnerEngine engine)
        {
            // The test runner is stored in TestServices.TestRunnerEngine, which is separate from
            // the unit test engine registered further down on UnitTestService.
            TestServices.TestRunnerEngine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "TestRunner");
        }
        public void RegisterMultiDocumentLinkedIdentifierEngine(IMultiDocumentLinkedIdentifierEngine engine)
        {
            // LinkedIdentifierServices holds two independent slots. This one, MultiDocumentEngine,
            // is set and cleared separately from Engine, which RegisterLinkedIdentifierEngine
            // fills.
            LinkedIdentifierServices.MultiDocumentEngine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "MultiDocumentLinkedIdentifiers");
        }
        public void RegisterMarkerEngine(IMarkerEngine engine)
        {
            MarkerServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Markers");
        }
        public void RegisterProfilingEngine(IProfilingEngine engine)
        {
            ProfilingServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Profiling");
        }
        public void RegisterRefactoringEngine(IRefactoringEngine engine)
        {
            RefactoringServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Refactoring");
        }
        public void RegisterRegExEngine(IRegExEngine engine)
        {
            RegExServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "RegEx");
        }
        public void RegisterShortcutEngine(IShortcutEngine engine)
        {
            // The shortcut engine is stored in KeyboardServices under the loader name "Key".
            // KeyboardServices is also one of the slots FinalizeService clears.
            KeyboardServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Key");
        }
        public void RegisterTemplateEngine(ITemplateEngine engine)
        {
            TemplateServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Templates");
        }
        public void RegisterXPOEngine(DevExpress.ZenmeRix.XPO.IXPOServices engine)
        {
            XPOServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "XPO");
        }
        public void RegisterCodeIssuesProcessEngine(ICodeIssuesProcessEngine engine)
        {
            // IssueServices holds two slots: CodeIssuesProcessEngine, registered here as
            // "CodeIssuesProcessEngine", and Engine, which receives the code smell engine
            // registered as "CodeIssue".
            IssueServices.CodeIssuesProcessEngine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "CodeIssuesProcessEngine");
        }
        public void RegisterCodeSmellEngine(ICodeSmellEngine engine)
        {
            IssueServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "CodeIssue");
        }
        public void RegisterContentEngine(DevExpress.CodeRush.StructuralParser.IContentService engine)
        {
            // The content engine is stored in ContentServices.Engine and also handed to
            // ParserServices.RegisterContentService. Both steps must happen before the name is
            // registered, and UnregisterContentEngine reverses both.
            ContentServices.Engine = engine;
            DevExpress.CodeRush.StructuralParser.ParserServices.RegisterContentService(engine);
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Content");
        }
        public void RegisterFeatureEngine(IFeatureService engine)
        {
            FeatureService.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "FeatureUI");
        }
        public void RegisterSmartTagEngine(ISmartTagEngine engine)
        {
            SmartTagServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "SmartTags");
        }
        public void RegisterProgressEngine(IProgressService engine)
        {
            ProgressService.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Progress");
        }
        public void RegisterUnitTestEngine(DevExpress.CodeRush.Core.Testing.IUnitTestServiceEngine engine)
        {
            // The unit test engine lives in the Testing namespace and is distinct from the test
            // runner slot on TestServices.
            DevExpress.CodeRush.Core.Testing.UnitTestService.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "UnitTestService");
        }
        public void RegisterConfirmChangesEngine(DevExpress.CodeRush.Core.Replacement.IConfirmChangesEngine engine)
        {
            DevExpress.CodeRush.Core.Replacement.ConfirmChangesService.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "ConfirmChanges");
        }
        public void RegisterColorSchemesEngine(IColorSchemesEngine engine)
        {
            ColorServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "ColorSchemes");
        }
        public void RegisterStatusBarEngine(DevExpress.ZenmeRix.StatusBar.IStatusBarEngine engine)
        {
            DevExpress.ZenmeRix.StatusBar.StatusBarServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "StatusBar");
        }
        public void RegisterIntelliRushEngine(IIntelliRushEngine engine)
        {
            IntelliRushServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "IntelliRush");
        }
        public void RegisterNuGetEngine(DevExpress.CodeRush.Core.NuGet.INuGetEngine engine)
        {
            DevExpress.CodeRush.Core.NuGet.NuGetServices.Engine = engine;
            CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "NuGet");
        }
        #endregion

        #region Extension Unregistration
        /// <summary>
        /// Each Unregister method only nulls its slot. None of them calls CodeRush.LoaderEngine, so
        /// a name registered with the loader stays registered after its engine is removed.
        /// </summary>
        public void UnregisterCodeStyleEngine()
        {
            CodeStyleServices.Engine = null;
        }

        public void UnregisterDialogEngine()
        {
            DialogServices.Engine = null;
        }
        public void UnregisterDecompilerEngine()
        {
            DecompilerServices.Engine = null;
        }
        public void UnregisterNamespaceImportEngine()
        {
            NamespaceImportService.Engine = null;
        }
        public void UnregisterDebugVisualizerEngine()
        {
            DebugVisualizerServices.Engine = null;
        }
        public void UnregisterExpansionEngine()
        {
            TextExpansionServices.Engine = null;
        }
        public void UnregisterHintingEngine()
        {
            HintServices.Engine = null;
        }
        /// <summary>
        /// Clearing this slot is what allows a different Intellassist engine to be registered
        /// afterwards without the setter throwing.
        /// </summary>
        public void UnregisterIntellassistEngine()
        {
            IntellassistServices.Engine = null;
        }
        public void UnregisterIntellisenseEngine()
        {
            IntellisenseServices.Engine = null;
        }
        public void UnregisterIncrementalParserEngine()
        {
            LanguageServices.IncParserEngine = null;
        }
        public void UnregisterLinkedIdentifierEngine()
        {
            LinkedIdentifierServices.Engine = null;
        }
        public void UnregisterTextFieldEngine()
        {
            TextFieldServices.Engine = null;
        }
        public void UnregisterTestRunnerEngine()
        {
            TestServices.TestRunnerEngine = null;
        }
        public void UnregisterMultiDocumentLinkedIdentifierEngine()
        {
            // This clears only the multi-document slot; the single-document
            // LinkedIdentifierServices.Engine is left as it is.
            LinkedIdentifierServices.MultiDocumentEngine = null;
        }
        public void UnregisterMarkerEngine()
        {
            MarkerServices.Engine = null;
        }
        public void UnregisterProfilingEngine()
        {
            ProfilingServices.Engine = null;
        }
        public void UnregisterRefactoringEngine()
        {
            RefactoringServices.Engine = null;
        }
        public void UnregisterRegExEngine()
        {
            RegExServices.Engine = null;
        }
        public void UnregisterShortcutEngine()
        {
            KeyboardServices.Engine = null;
        }
        public void UnregisterTemplateEngine()
        {
            TemplateServices.Engine = null;
        }
        public void UnregisterXPOEngine()
        {
            XPOServices.Engine = null;
        }
        public void UnregisterCodeIssuesProcessEngine()
        {
            // This clears only the process-engine slot on IssueServices; UnregisterCodeSmellEngine
            // clears the other one.
            IssueServices.CodeIssuesProcessEngine = null;
        }
        public void UnregisterCodeSmellEngine()
        {
            IssueServices.Engine = null;
        }
        public void UnregisterAchievementEngine()
        {
            DevExpress.ZenmeRix.Achievements.AchievementServices.Engine = null;
        }
        public void UnregisterCriteriaEngine()
        {
            DevExpress.ZenmeRix.Achievements.CriteriaServices.Engine = null;
        }
        public void UnregisterContentEngine()
        {
            // Unlike the other Unregister methods, this one undoes two steps: it nulls
            // ContentServices.Engine and also calls ParserServices.UnregisterContentService,
            // mirroring RegisterContentEngine.
            ContentServices.Engine = null;
            DevExpress.CodeRush.StructuralParser.ParserServices.UnregisterContentService();
        }
        /// <summary>
        /// From here on, several methods are spelled UnRegister with a capital R, so callers must
        /// use each method's exact casing.
        /// </summary>
        public void UnRegisterFeatureEngine()
        {
            FeatureService.Engine = null;
        }
        public void UnRegisterSmartTagEngine()
        {
            SmartTagServices.Engine = null;
        }
        public void UnRegisterProgressEngine()
        {
            ProgressService.Engine = null;
        }
        public void UnRegisterUnitTestEngine()
        {
            // This clears the UnitTestService slot only; the test runner in TestServices has its
            // own Unregister method above.
            DevExpress.CodeRush.Core.Testing.UnitTestService.Engine = null;
        }
        public void UnRegisterConfirmChangesEngine()
        {
            DevExpress.CodeRush.Core.Replacement.ConfirmChangesService.Engine = null;
        }
        public void UnRegisterColorSchemesEngine()
        {
            ColorServices.Engine = null;
        }
        public void UnregisterStatusBarEngine()
        {
            // This resets the StatusBarServices slot, which is the counterpart of
            // RegisterStatusBarEngine.
            DevExpress.ZenmeRix.StatusBar.StatusBarServices.Engine = null;
        }
        public void UnregisterIntelliRushEngine()
        {
            IntelliRushServices.Engine = null;
        }
        public void UnRegisterNuGetEngine()
        {
            // This nulls the NuGetServices slot, which RegisterNuGetEngine filled. As with every
            // other Unregister method here, the loader registration is left in place.
            DevExpress.CodeRush.Core.NuGet.NuGetServices.Engine = null;
        }
        #endregion
    }
}
