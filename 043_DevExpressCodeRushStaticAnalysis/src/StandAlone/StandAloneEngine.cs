/*
 * Runs a stand-alone analysis of a solution on the background task queue inherited from
 * BackgroundTaskService. StartSolutionAnalise resolves the solution path, asking the user through
 * a file dialog when none is given. It then queues one task that loads the solution and starts the
 * code-issue and duplicate-code engines asynchronously, and a second task that waits on both
 * engines' sync objects. Duplicate-code results come back through a callback that turns them into
 * code issues and adds them to the code-issue engine's cache. _FileSolutionInfo is shared state
 * that the file enumeration, the Solution property and later analyses all read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;
using DevExpress.ZenmeRix.StandAlone;
using DevExpress.ZenmeRix.StandAlone.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone
{
    public class StandAloneEngine : BackgroundTaskService, ICodeIssueProvidersLoader
    {
        StandAloneCodeIssuesProcessEngine _CodeIssuesEngine;
        StandAloneDuplicateCodeAnalysisEngine _DuplicateCodeEngine;
        ITaskProgressFactory _TaskProgressFactory;
        FileSolutionInfo _FileSolutionInfo;
        /// <summary>
        /// Set by the duplicate-code callback as soon as it runs, and null before that.
        /// </summary>
        DuplicateCodeSearchTaskResult _DuplicateCodeSearchResult;
        /// <summary>
        /// Both engines are created here, so the null checks in OnStart, OnStop and the cache
        /// queries pass for any instance built through this constructor.
        /// </summary>
        public StandAloneEngine(ITaskProgressFactory taskProgressFactory)
        {
            _TaskProgressFactory = taskProgressFactory;
            _CodeIssuesEngine = new StandAloneCodeIssuesProcessEngine();
            _DuplicateCodeEngine = new StandAloneDuplicateCodeAnalysisEngine();
        }

        /// <summary>
        /// Falls back to the file dialog when solutionPath is null or empty, and returns null if
        /// the user cancels. Otherwise it stores a new FileSolutionInfo in _FileSolutionInfo before
        /// returning it.
        /// </summary>
        FileSolutionInfo GetSolutionInfo(string solutionPath)
        {
            if (String.IsNullOrEmpty(solutionPath))
                solutionPath = GetSolutionFileName();

            if (String.IsNullOrEmpty(solutionPath))
                return null;
            _FileSolutionInfo = new FileSolutionInfo(solutionPath);

            // Without a SourceModelService the parser's active solution is left untouched. With
            // one, it is closed and repointed at the new path.
            if (ParserServices.SourceModelService != null)
            {
                SolutionElement solutionElement = ParserServices.SourceModelService.ActiveSolution;
                if (solutionElement != null)
                {
                    solutionElement.CloseSolution();
                    solutionElement.SetFilePath(solutionPath);
                }
            }

            return _FileSolutionInfo;
        }

        /// <summary>
        /// Any dialog result other than OK yields null. The using block disposes the dialog on both
        /// paths.
        /// </summary>
        string GetSolutionFileName()
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "Solution file|*.sln";
                DialogResult result = openFileDialog.ShowDialog();
                if (DialogResult.OK == result)
                    return openFileDialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Feeds duplicate-code issues into the code-issue cache one file at a time. Files with no
        /// issue list, files the solution cannot find, and files without a proxy are skipped
        /// silently.
        /// </summary>
        void SyncIssues(SolutionElement solution, DuplicateCodeCodeIssueCollection issues)
        {
            if (solution == null)
                return;
            foreach (string fileName in issues.GetFilesWithIssues())
            {
                IEnumerable<CodeIssue> fileIssues = issues.GetFileIssues(fileName);
                if (fileIssues == null)
                    continue;
                SourceFile source = solution.FindSourceFile(fileName);
                if (source == null)
                    continue;
                // Issues are stored against the proxy, not against the file found by name.
                source = source.GetSourceFileProxy();
                if (source == null)
                    continue;
                CodeIssuesEngine.IssuesCache.AddCodeIssues(source, fileIssues);
            }
        }

        /// <summary>
        /// Captures info so the conversion runs against the solution being analyzed. The result is
        /// stored before any check, so DuplicateCodeSearchResult is set even when no provider or
        /// settings exist and nothing gets synced.
        /// </summary>
        Action<DuplicateCodeSearchTaskResult> GetDuplicateResultCallback(FileSolutionInfo info)
        {
            return delegate(DuplicateCodeSearchTaskResult taskResult)
            {
                _DuplicateCodeSearchResult = taskResult;
                StandAloneCodeIssueWorkerEnvironment env = _CodeIssuesEngine.GetEnvironment();
                if (env == null || env.DuplicateCodeIssueProvider == null)
                    return;

                // Only a DuplicateCodeSettingsProvider is accepted, because its Level is passed on
                // when building the issue collection.
                var settingsProvider = DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeEngine.GetSettingsProvider() as DuplicateCodeSettingsProvider;
                if (settingsProvider == null)
                    return;

                DuplicateCodeCodeIssueCollection issues = DuplicateCodeCodeIssueCollection.Create(info.Solution, taskResult, env.DuplicateCodeIssueProvider, settingsProvider.Level);
                SyncIssues(info.Solution, issues);
            };
        }

        /// <summary>
        /// Null sync objects are ignored. This covers an engine call that returned null, or a load
        /// task that never assigned them.
        /// </summary>
        protected void Wait(ITaskSyncObject sync)
        {
            if (sync != null)
                sync.WaitOne();
        }

        /// <summary>
        /// Queues a marker task and blocks the calling thread until that marker is signalled.
        /// AnaliseSolution uses it so the caller waits behind the analysis tasks it has just
        /// queued.
        /// </summary>
        protected void WaitOne()
        {
            ThreadSyncTaskObject syncObject = new ThreadSyncTaskObject();
            base.EnqueueTask(syncObject);
            syncObject.WaitOne();
        }

        /// <summary>
        /// Registers C# with an unknown Visual Studio version. It does nothing unless a subclass
        /// overrides GetParserServicesManager, because the base version returns null.
        /// </summary>
        void SetupParserServicesManager()
        {
            ParserServicesManager manager = GetParserServicesManager();
            if (manager == null)
                return;
            manager.Register(LanguageID.CSharp, VisualStudioVersion.Unknowned);
        }
        protected virtual ParserServicesManager GetParserServicesManager()
        {
            return null;
        }

        /// <summary>
        /// Only the duplicate-code engine is started here. The code-issue engine is driven by
        /// AnaliseSolutionAsync and is only stopped in OnStop.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (_DuplicateCodeEngine != null)
                _DuplicateCodeEngine.Start();
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_CodeIssuesEngine != null)
                _CodeIssuesEngine.Stop();
            if (_DuplicateCodeEngine != null)
                _DuplicateCodeEngine.Stop();
        }

        /// <summary>
        /// Wraps a parameterless action in the base generic EnqueueTask, passing a dummy int of 0.
        /// A null action becomes a no-op task.
        /// </summary>
        public void EnqueueTask(SimpleAction taskAction)
        {
            base.EnqueueTask<int>(delegate(int _)
            {
                if (taskAction != null)
                    taskAction();
            }, 0);
        }

        ITaskProgress GetTaskProgress(string name)
        {
            return _TaskProgressFactory.GetTaskProgress(name);
        }

        /// <summary>
        /// Returns as soon as both tasks are queued. The sync objects are locals assigned inside
        /// loadAction and read inside waitAction. If waitAction ran before loadAction, both would
        /// still be null and Wait would skip them.
        /// </summary>
        public virtual void StartSolutionAnalise(string solutionPath, string providerOptions)
        {
            SetupParserServicesManager();
            FileSolutionInfo info = GetSolutionInfo(solutionPath);
            if (info == null)
                return;

            Action<DuplicateCodeSearchTaskResult> callback = GetDuplicateResultCallback(info);
            ITaskSyncObject duplicateSyncObject = null;
            ITaskSyncObject codeIssuesSyncObject = null;

            // The solution is loaded first because the environment setup and both searches take
            // the loaded SolutionElement.
            SimpleAction loadAction = new SimpleAction(delegate
            {
                SolutionElement solution = info.Load(GetTaskProgress("Solution Load"));
                // Passes this engine, which implements ICodeIssueProvidersLoader, into the
                // environment setup.
                _CodeIssuesEngine.SetupEnvironment(solution, providerOptions, this);
                codeIssuesSyncObject = _CodeIssuesEngine.AnaliseSolutionAsync(GetTaskProgress("Code Issues Check"));
                duplicateSyncObject = _DuplicateCodeEngine.SearchForDuplicateCodeAsync(solution, GetTaskProgress("Duplicate Code Check"), callback);
            });
            EnqueueTask(loadAction);
            
            SimpleAction waitAction = new SimpleAction(delegate
            {
                Wait(duplicateSyncObject);
                Wait(codeIssuesSyncObject);
            });
            EnqueueTask(waitAction);
        }

        /// <summary>
        /// Synchronous entry point. For a null or empty path it reports a message and stops instead
        /// of opening the file dialog. Otherwise it blocks in WaitOne behind the queued work.
        /// </summary>
        public void AnaliseSolution(string solutionPath, string providerOptions, ITaskProgress progress)
        {
            if (String.IsNullOrEmpty(solutionPath))
            {
                progress.ShowMessage("Solution is not defined.");
                return;
            }
            StartSolutionAnalise(solutionPath, providerOptions);
            WaitOne();
        }

        /// <summary>
        /// As an iterator, the checks run when enumeration starts, not when the method is called.
        /// It yields nothing until a parsed solution exists, and null entries in AllFiles are
        /// skipped.
        /// </summary>
        public IEnumerable<SourceFile> GetActiveSolutionFiles()
        {
            if (_FileSolutionInfo == null || !_FileSolutionInfo.IsSolutionParsed)
                yield break;
            foreach (SourceFile file in _FileSolutionInfo.Solution.AllFiles)
            {
                if (file == null)
                    continue;
                yield return file;
            }
        }

        public bool HasCachedCodeIssues(SourceFile file)
        {
            return _CodeIssuesEngine != null && _CodeIssuesEngine.IssuesCache.HasCachedCodeIssues(file);
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no code-issue engine exists.
        /// </summary>
        public IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile file)
        {
            if (_CodeIssuesEngine == null)
                return null;
            return _CodeIssuesEngine.IssuesCache.GetCachedCodeIssues(file);
        }

        /// <summary>
        /// The base implementation supplies no providers, so subclasses override it to add them.
        /// </summary>
        public virtual IEnumerable<CodeIssueProvider> GetCodeIssueProviders()
        {
            yield break;
        }

        public StandAloneCodeIssuesProcessEngine CodeIssuesEngine { get { return _CodeIssuesEngine; } }
        public StandAloneDuplicateCodeAnalysisEngine DuplicateCodeEngine { get { return _DuplicateCodeEngine; } }
        public DuplicateCodeSearchTaskResult DuplicateCodeSearchResult { get { return _DuplicateCodeSearchResult; } }
        /// <summary>
        /// Null until a solution path has been resolved.
        /// </summary>
        public SolutionElement Solution { get { return _FileSolutionInfo != null ? _FileSolutionInfo.Solution : null; } }
        public ITaskProgressFactory TaskProgressFactory { get { return _TaskProgressFactory; } }
    }
}
