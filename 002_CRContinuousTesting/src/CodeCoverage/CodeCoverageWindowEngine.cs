/*
 * Ties the code coverage tool window to the IDE and keeps no coverage data of its own. Start
 * stores the testing service, profiling engine, interop and navigation dependencies, records this
 * object as Instance and subscribes to the options-changed and solution-closing events; Stop
 * removes both handlers, clears the service and resets Instance. Options are created and loaded
 * from interop storage on first read, and reloaded when the continuous testing page changes.
 * LocateActive maps the caret to a discovered method and hands it to the window. Start must run
 * before anything reaches Interop or CTService, Options included, because only Start sets those
 * fields.
 */
using System.Linq;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling;
using DevExpress.CodeRush.Core;
using IProfilingEngine = CR_ContinuousTesting.Profiling.IProfilingEngine;

namespace CR_ContinuousTesting.CodeCoverage
{
    public class CodeCoverageWindowEngine : ICodeCoverageWindowEngine
    {
        /// <summary>
        /// Set by Start and reset to null by Stop, so Instance is null before Start and after Stop.
        /// </summary>
        private static CodeCoverageWindowEngine instance;

        private IProfilingEngine profilingEngine;
        private IContinuousTestingService ctService;
        private INavigationService navigationService;
        private ICodeRushInterop interop;
        private ContinuousTestingOptions options;

        public IProfilingEngine ProfilingEngine { get { return profilingEngine; } }
        public IContinuousTestingService CTService { get { return ctService; } }
        public INavigationService NavigationService { get { return navigationService; } }
        public ICodeRushInterop Interop { get { return interop; } }
        public ContinuousTestingOptions Options
        {
            get
            {
                // The field is assigned before LoadOptions runs because LoadOptions reads the
                // Options property again; with the field still null the getter would recurse
                // without end.
                if (options == null)
                {
                    options = new ContinuousTestingOptions();
                    LoadOptions();
                }
                return options;
            }
        }

        private void LoadOptions()
        {
            using (var store = Interop.GetOptionsStorage())
                Options.Load(store);
        }
        /// <summary>
        /// Reloads only when the changed pages include OptContinuousTesting; changes to any other
        /// options page leave the loaded values as they are.
        /// </summary>
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (!ea.OptionsPages.Contains(typeof(OptContinuousTesting)))
                return;
            LoadOptions();
        }
        private void EventNexus_AfterSolutionClosing()
        {
            CTService.Clear();
        }

        /// <summary>
        /// Returns the first method in the active document whose sequence span covers the caret
        /// line. Returns null when no document is active or the caret line is -1.
        /// </summary>
        private IMethodInfo GetActiveMethod()
        {
            string path = Interop.GetActiveDocumentFullName();
            if(string.IsNullOrEmpty(path))
                return null;
            int caretLine = Interop.GetCurrentCaretLine();
            if(caretLine == -1)
                return null;
            return CTService.GetMethodsInDocument(path).FirstOrDefault(m =>
            {
                var span = m.SequencesSpan;
                int start = span.Start.Line;
                int end = span.End.Line;
                if(caretLine < start-1 || caretLine > end)
                    return false;
                return true;
            });
        }

        public void ShowCodeCoverageWindow()
        {
            Interop.ShowToolWindow(typeof(CodeCoverageToolWindow).GUID);
        }
        /// <summary>
        /// The window is shown before the lookup, so it opens even when the caret lies outside
        /// every method. The call stops quietly if no method matches or no window control is
        /// returned.
        /// </summary>
        public void LocateActive()
        {
            ShowCodeCoverageWindow();
            var info = GetActiveMethod();
            if(info == null)
                return;
            var wnd = Interop.GetPlugInControl(typeof(CodeCoverageToolWindow).GUID);
            if (wnd == null)
                return;
            wnd.LocateActive(info);
        }
        /// <summary>
        /// Turns the hint flag off and saves it to storage. When the flag is already false it
        /// returns without opening storage.
        /// </summary>
        public void ShouldNotShowWindowHint()
        {
            if (!Options.ShowWindowHint)
                return;
            Options.ShowWindowHint = false;
            using (var store = Interop.GetOptionsStorage())
                Options.Save(store);
        }

        /// <summary>
        /// The fields are assigned before the handlers are subscribed, so the handlers can rely on
        /// CTService and Interop being set.
        /// </summary>
        public void Start(IContinuousTestingService ctService, IProfilingEngine profilingEngine, ICodeRushInterop interop, INavigationService navigationService)
        {
            this.ctService = ctService;
            this.profilingEngine = profilingEngine;
            this.interop = interop;
            this.navigationService = navigationService;
            instance = this;

            EventNexus.OptionsChanged += EventNexus_OptionsChanged;
            EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
        }
        /// <summary>
        /// Unsubscribes both handlers, clears the service's data and resets Instance; the
        /// dependency fields keep their references.
        /// </summary>
        public void Stop()
        {
            EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;
            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
            CTService.Clear();
            instance = null;
        }

        public static CodeCoverageWindowEngine Instance { get { return instance; } }
    }
}
