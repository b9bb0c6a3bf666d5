/*
 * Clears continuous-testing results when the solution is cleared or removed, by listening to
 * workspace changes between Start and Stop.
 */
namespace DevExpress.CodeRush.VSContinuousTesting {
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.ContinuousTesting.Core;
    using DevExpress.CodeAnalysis.Workspaces;
    using Microsoft.CodeAnalysis;

    [Export(typeof(IWorkspaceMonitor))]
    public class WorkspaceMonitor : IWorkspaceMonitor {
        [Import]
        internal IContinuousTestingService ContinuousTestingService { get; set; }
        [Import]
        internal IWorkspaceServices WorkspaceServices { get; set; }

        void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
            // Other change kinds, such as document edits, leave the results untouched.
            if (e.Kind == WorkspaceChangeKind.SolutionCleared || e.Kind == WorkspaceChangeKind.SolutionRemoved)
                ContinuousTestingService.Clear();
        }

        public void Start() {
            if (WorkspaceServices != null)
                WorkspaceServices.WorkspaceChanged += ehWorkspaceChanged;
        }

        public void Stop() {
            if (WorkspaceServices != null)
                WorkspaceServices.WorkspaceChanged -= ehWorkspaceChanged;
            // Stop clears the results even when no subscription was made.
            ContinuousTestingService.Clear();
        }
    }
}
