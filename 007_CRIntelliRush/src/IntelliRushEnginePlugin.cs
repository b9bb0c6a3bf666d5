using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Linq;
using DevExpress.IntelliRush.Core;

namespace CR_IntelliRush
{
    public partial class IntelliRushEnginePlugin : StandardPlugIn, IIntelliRushEngine
    {
        /// <summary>
        /// Returned through EngineService, so every caller shares this one instance and the context
        /// it was last set up with.
        /// </summary>
        EngineService _EngineService = new EngineService();

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            CodeRush.Interfaces.RegisterIntelliRushEngine(this);
            // Presenter creation, every re-parse and idle time each feed the engine;
            // FinalizePlugIn detaches the same handlers in reverse order.
            EventNexus.IntellisensePresenterCreating += IntellisensePresenterCreatingHandler;
            EventNexus.AfterParse += ehAfterParse;
            EventNexus.VSThemeChanged += ehVSThemeChanged;
            // Detached again inside ehEditorIdle after the first idle tick, so the views are
            // preloaded only once.
            EventNexus.EditorIdle += ehEditorIdle;           
            
        }
        public override void FinalizePlugIn()
        {
            EventNexus.EditorIdle -= ehEditorIdle;
            EventNexus.VSThemeChanged -= ehVSThemeChanged;
            EventNexus.AfterParse -= ehAfterParse;
            EventNexus.IntellisensePresenterCreating -= IntellisensePresenterCreatingHandler;
            // Unregistered only after the handlers are gone, so no event can reach a plug-in that
            // is no longer registered.
            CodeRush.Interfaces.UnregisterIntelliRushEngine();
            base.FinalizePlugIn();
        }
        #endregion

        public IEngineService EngineService
        {
            get { return _EngineService; }
        }
        object IIntelliRushEngine.EngineService
        {
            get { return _EngineService; }
        }

        private void IntellisensePresenterCreatingHandler()
        {
            // Nothing is set up while the feature is off or CodeRush is disabled for the solution.
            if (!CodeRush.IsLoaded || !CodeRush.IntelliRush.Enabled || CodeRush.Language.CodeRushIsDisabledForSolution())
                return;
            // IR should already be set up when the presenter is showing (IE12-269 regress)
            var activeElement = _EngineService.GetActiveElement();
            // Outside Visual Basic, setting up from the active element is tried first; if that
            // fails, or the language is Basic, the text is parsed again and the active source is
            // used.
            if (!CodeRush.Language.IsBasic && _EngineService.Setup(activeElement))
                return;
            
            // Parses only if the text changed, so the following Setup sees the current source and
            // not the state from the last parse.
            CodeRush.Source.ParseIfTextChanged();
            _EngineService.Setup(CodeRush.Source.Active);
        }
        private void ehAfterParse(AfterParseEventArgs ea)
        {
            // Each parse can move the active element, so the context is rebuilt from the current
            // one.
            _EngineService.Setup(CodeRush.Source.Active);
        }

        // <summary>
        // IE12-71
        // The following code load (and probably initializes) some IR WPF objects in the background.
        // These classes have static resources (e.g. a dictionary with list of IR special icons) and dependent properties (e.g. the size of the cell)
        // Not sure if the second case have any sense there. It would be “initialized" in the constructor, but at this point the constructor is not run.
        // So, related dependent properties are initialized with default values, e.g. double.Nan for the cell size
        // </summary>
        private void PreLoadBaml()
        {
            // The instances are dropped at once; only the loading of their types and resources
            // matters.
            new IntelliRushView();            
            new IRFilterView();
        }

        private void IntelliRushEnginePlugin_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Options pages other than OptIntelliRush are ignored.
            if (!ea.OptionsPages.Contains(typeof (OptIntelliRush)))
                return;
            LoadOptions();
        }

        private void ehVSThemeChanged(EventArgs e)
        {
            ImageTheming.ResetCache();
        }

        private void actToggleIntelliRush_BeforeQueryStatus(QueryStatusEventArgs ea)
        {
            ea.Action.Latched = Options.Enabled;
        }

        private void actToggleIntelliRush_Execute(ExecuteEventArgs ea)
        {
            // The new value is saved before the reload, so the reload reads the toggled state and
            // not the old one.
            Options.Enabled = !Options.Enabled;
            using (var store = OptIntelliRush.Storage)
                Options.Save(store);
            CodeRush.Options.Reload(typeof (OptIntelliRush));
        }

        private void ehEditorIdle(EditorIdleEventArgs ea)
        {
            // Unsubscribes before preloading, so a later idle event never runs it again.
            EventNexus.EditorIdle -= ehEditorIdle;
            PreLoadBaml();
        }

        public IntelliRushOptions Options
        {
            get
            {
                // Loaded lazily on first access; afterwards LoadOptions refills the same instance
                // rather than replacing it.
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        private IntelliRushOptions _Options;

        #region Load Options
        private void LoadOptions()
        {
            if (_Options == null)
                _Options = new IntelliRushOptions();
            using (var store = OptIntelliRush.Storage)
                _Options.Load(store);
        }
        #endregion

    }
}
