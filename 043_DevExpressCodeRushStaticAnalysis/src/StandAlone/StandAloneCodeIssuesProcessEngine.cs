/*
 * Runs one stand-alone analysis session at a time. SetupEnvironment must be called first, because
 * AnaliseSolutionAsync builds the worker with whatever environment is held at that moment.
 * Starting creates the worker, enables it, marks the solution check as available and returns a
 * sync object for the enqueued task. While it runs, the worker reports each file's issues through
 * a callback, and they go into the shared cache unless that file's check was aborted. Stop
 * discards the worker so a new run can begin, and the cache and options stay across runs.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    public class StandAloneCodeIssuesProcessEngine {
        StandAloneCodeIssueWorker _Worker;
        StandAloneUIOptionsImpl _Options;
        CodeIssuesCache _CodeIssuesCache;
        StandAloneCodeIssueWorkerEnvironment _Environment;
        /// <summary>
        /// Replaces any earlier environment, but a worker that is already running keeps the
        /// environment it was created with.
        /// </summary>
        public StandAloneCodeIssueWorkerEnvironment SetupEnvironment(StructuralParser.SolutionElement solution, string issuesList, ICodeIssueProvidersLoader loader) {
            _Environment = new StandAloneCodeIssueWorkerEnvironment(Options, solution, IssuesCache, issuesList, loader);
            return _Environment;
        }
        public DevExpress.ZenmeRix.Threading.ITaskSyncObject AnaliseSolutionAsync(CodeRush.StructuralParser.CodeAnalysis.ITaskProgress progress) {
            // Returns null while a worker exists, so a second start has no effect until Stop is
            // called.
            if(_Worker != null)
                return null;
            _Worker = new StandAloneCodeIssueWorker(new CodeIssueWorkerCallback(this.ehIssuesInvalidated), _Environment, progress);
            _Worker.Start();
            CodeIssuesDiskLog.SendLine("Started code issues worker");
            ForceCheckSolution();
            return _Worker.EnqueueTaskSyncObject();
        }
        void ForceCheckSolution() {
            if(_Worker == null)
                return;
            _Worker.Enable();
            _Worker.SolutionCheckIsAvailable = true;
        }
        public void Stop() {
            if(_Worker == null)
                return;
            _Worker.Stop();
            _Worker = null;
            CodeIssuesDiskLog.SendLine("Stopped code issues worker");
        }
        public CodeIssuesCache IssuesCache {
            get {
                if(_CodeIssuesCache == null)
                    _CodeIssuesCache = new CodeIssuesCache();
                return _CodeIssuesCache;
            }
        }
        /// <summary>
        /// Reports false when no worker exists, rather than failing.
        /// </summary>
        public bool IsActive {
            get {
                return _Worker == null ? false : _Worker.CalculationIsActive;
            }
        }
        public StandAloneUIOptionsImpl Options {
            get {
                if(_Options == null)
                    _Options = new StandAloneUIOptionsImpl();
                return _Options;
            }
        }
        /// <summary>
        /// Returns an empty file name and 0 percent when there is no worker or it has no progress
        /// information yet.
        /// </summary>
        public WideAnalysisProgressInfo GetWideAnalysisProgressInfo() {
            if(_Worker == null)
                return new WideAnalysisProgressInfo(string.Empty, 0);

            UpdateProgressInfo info = _Worker.GetUpdateProgressInfo();
            if(info == null)
                return new WideAnalysisProgressInfo(string.Empty, 0);

            return new WideAnalysisProgressInfo(info.File, info.Percent);
        }
        public StandAloneCodeIssueWorkerEnvironment GetEnvironment() {
            return _Environment;
        }
        /// <summary>
        /// Results from an aborted check are dropped, so a file whose check was aborted adds
        /// nothing to the cache.
        /// </summary>
        void ehIssuesInvalidated(StructuralParser.SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> codeIssues, bool wasAborted) {
            if(wasAborted)
                return;
            IssuesCache.AddCodeIssues(fileNode, codeIssues);
        }
    }
}
