/*
 * Holds the imported services used by continuous testing, plus lazily loaded options. Options are
 * read from storage on first access under the "Neutral" key. The same call subscribes to
 * OptionsChanged so later changes replace the cached object, and Stop unsubscribes. Start and Stop
 * start and stop the workspace monitor and the coverage window engine, skipping any import that is
 * null. ShouldNotShowWindowHint saves the coverage-window hint as turned off.
 */
namespace DevExpress.CodeRush.VSContinuousTesting {
    using DevExpress.CodeRush.ContinuousTesting.Core;
    using DevExpress.CodeRush.VSContinuousTesting.CodeCoverage;
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.ContinuousTesting.Options;
    using DevExpress.CodeRush.Foundation.Actions;
    using DevExpress.CodeRush.Platform;
    using DevExpress.CodeRush.Platform.Diagnostics;
    using DevExpress.CodeRush.Platform.Options;
    using DevExpress.CodeRush.Platform.Profiling;
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeAnalysis.Workspaces;
    using DevExpress.CodeAnalysis.Workspaces.Formatting;
    using DevExpress.CodeRush.TextEditor;

    [Export(typeof(IContinuousTestingEngine))]
    public class ContinuousTestingEngine : IContinuousTestingEngine {
        [Import]
        public IContinuousTestingService ContinuousTestingService { get; set; }
        [Import]
        public IProfilingEngine ProfilingEngine { get; set; }
        [Import]
        public IActionServices ActionServices { get; set; }
        [Import]
        public INavigationService NavigationService { get; set; }
        [Import]
        public IWorkspaceServices WorkspaceServices { get; set; }
        [Import]
        public ITextDocumentServices DocumentServices { get; set; }
        [Import]
        public IOptionsStorageService OptionsStorage { get; set; }
        [Import]
        public IFontsAndColors FontAndColorServices { get; set; }
        [Import]
        public IFormattingOptionsService FormattingOptionsService { get; set; }
        [Import]
        public IWorkspaceMonitor WorkspaceMonitor { get; set; }
        [Import]
        public ICodeCoverageWindowEngine CodeCoverageWindowEngine { get; set; }

        ContinuousTestingOptions options;

        public ContinuousTestingOptions Options {
            get {
                // When storage is missing, InitOptions logs and returns null, so every later
                // access retries and logs again.
                if (options == null)
                    options = InitOptions();
                return options;
            }
        }

        private ContinuousTestingOptions InitOptions() {
            if (OptionsStorage == null) {
                Log.SendErrorWithStackTrace("Options service is null.");
                return null;
            }
            OptionsStorage.OptionsChanged += ehOptionsChanged;
            return OptionsStorage.GetOptions<ContinuousTestingOptions>("Neutral");
        }

        void ehOptionsChanged(object sender, OptionsChangedEventArgs args) {
            // Only notifications carrying ContinuousTestingOptions replace the cache; all others
            // are ignored.
            if (!args.Contains<ContinuousTestingOptions>())
                return;
            options = args.Get<ContinuousTestingOptions>();
        }
        public void Start() {
            if (WorkspaceMonitor != null)
                WorkspaceMonitor.Start();
            if (CodeCoverageWindowEngine != null)
                CodeCoverageWindowEngine.Start();
        }
        public void Stop() {
            if (WorkspaceMonitor != null)
                WorkspaceMonitor.Stop();
            if (CodeCoverageWindowEngine != null)
                CodeCoverageWindowEngine.Stop();
            if (OptionsStorage != null)
                OptionsStorage.OptionsChanged -= ehOptionsChanged;
        }

        public void ShouldNotShowWindowHint() {
            ContinuousTestingOptions currentOptions = Options;
            // A hint that is already off causes no save.
            if (currentOptions == null || !currentOptions.ShowWindowHint)
                return;
            currentOptions.ShowWindowHint = false;
            // Saved under the same key the options are loaded from.
            OptionsStorage.SaveOptions(currentOptions, "Neutral");
        }
    }
}
