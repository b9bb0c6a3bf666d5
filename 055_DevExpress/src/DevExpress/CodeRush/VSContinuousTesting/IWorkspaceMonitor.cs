/*
 * Start and stop contract for the workspace watcher run by the testing engine.
 */
namespace DevExpress.CodeRush.VSContinuousTesting {
    public interface IWorkspaceMonitor {
        void Start();
        void Stop();
    }
}
