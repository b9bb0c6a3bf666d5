/*
 * Keeps a per-solution duplicate-code cache up to date and runs duplicate searches as queued work
 * on the background thread inherited from BackgroundTaskService. OpenSolution records the
 * solution, listens for project removal, creates the cache and queues a begin task, one update
 * task per source file and an end task, all sharing one update context. SyncSourceFileData queues
 * the same begin, file and end sequence for a single file. A search request queues a delegate that
 * later queues the search task followed by a sync object the caller can wait on. OpenSolution,
 * SyncSourceFileData, CloseSolution and SearchForDuplicateCodeAsync lock SyncRoot and throw unless
 * the engine is active.
 */
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Threading;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeEngine : BackgroundTaskService
    {
        /// <summary>
        /// Static, so it is shared by every engine instance; it is written only by
        /// RegisterSettingsProvider and read only by GetSettingsProvider.
        /// </summary>
        private static IDuplicateCodeSettingsProvider _SettingsProvider;
        /// <summary>
        /// Optional; when null, CreateSolutionCache builds the cache with its parameterless
        /// constructor.
        /// </summary>
        private IDuplicateCodeCacheFileService _FileService;
        /// <summary>
        /// Non-null from OpenSolution until CloseSolution; while it is set, further OpenSolution
        /// calls are ignored.
        /// </summary>
        private SolutionElement _Solution;
        /// <summary>
        /// Created by OpenSolution and closed and cleared by CloseSolution; the search and update
        /// tasks are handed this instance.
        /// </summary>
        private SolutionDuplicateCodeCache _SolutionCache;

        public DuplicateCodeEngine() : this(null) { }
        public DuplicateCodeEngine(IDuplicateCodeCacheFileService fileService)
        {
            _FileService = fileService;
        }

        private void SubscribeSolutionEvents(SolutionElement solution)
        {
            if (solution == null)
                return;

            solution.ProjectElementRemoved += ehProjectElementRemoved;
        }
        private void UnSubscribeSolutionEvents(SolutionElement solution)
        {
            if (solution == null)
                return;

            solution.ProjectElementRemoved -= ehProjectElementRemoved;
        }
        /// <summary>
        /// Keeps the cache in step when a project leaves the solution; it does nothing if no cache
        /// exists.
        /// </summary>
        private void ehProjectElementRemoved(object sender, ProjectElementRemovedEventArgs e)
        {
            if (_SolutionCache != null)
                _SolutionCache.RemoveProject(e.Project);
        }

        private void CreateSolutionCache()
        {
            IDuplicateCodeCacheFileService fileService = _FileService;
            if (fileService != null)
                _SolutionCache = new SolutionDuplicateCodeCache(fileService);
            else
                _SolutionCache = new SolutionDuplicateCodeCache();
        }

        /// <summary>
        /// Returns without queuing anything when there is no background thread, so an update
        /// requested before the thread exists is dropped rather than deferred.
        /// </summary>
        private void EnqueueCacheUpdateWorkItems(SolutionElement solution, ITaskProgress progress)
        {
            if (solution == null)
                return;

            if (base.Thread == null)
                return;

            var tasks = GetWorkItemsForCacheUpdate(solution, progress);
            base.EnqueueTasks(tasks);
        }
        private void EnqueueCacheUpdateWorkItems(SourceFile fileNode, ITaskProgress progress)
        {
            if (fileNode == null)
                return;

            if (base.Thread == null)
                return;

            var list = new List<SourceFile>();
            list.Add(fileNode);
            var tasks = GetWorkItemsForCacheUpdate(list, progress);
            base.EnqueueTasks(tasks);
        }

        /// <summary>
        /// Creates one UpdateCacheForFileTask per file, each bound to the shared context so they
        /// all feed the same cache update; null files give an empty list.
        /// </summary>
        private List<BackgroundTaskBase> GetWorkItemsForCacheUpdate(DuplicateCodeCacheUpdateContext context, IEnumerable<SourceFile> files)
        {
            var list = new List<BackgroundTaskBase>();
            if (files == null)
                return list;

            foreach (var item in files)
            {
                var task = new Engine.Tasks.UpdateCacheForFileTask(item);
                task.SetContext(context);
                list.Add(task);
            }

            return list;
        }
        /// <summary>
        /// Frames the file tasks with a begin task and an end task that share one context holding
        /// the current cache and progress, and that is the order they are queued. For files a.cs
        /// and b.cs the list is begin, a.cs, b.cs, end. Null files give an empty list, with no
        /// begin or end task.
        /// </summary>
        private IEnumerable<BackgroundTaskBase> GetWorkItemsForCacheUpdate(IEnumerable<SourceFile> files, ITaskProgress progress)
        {
            var list = new List<BackgroundTaskBase>();
            if (files == null)
                return list;

            var context = new DuplicateCodeCacheUpdateContext(_SolutionCache);
            context.Progress = progress;

            var beginTask = new Engine.Tasks.BeginCacheUpdateTask();
            beginTask.SetContext(context);
            list.Add(beginTask);

            var tasks = GetWorkItemsForCacheUpdate(context, files);
            list.AddRange(tasks);

            var endTask = new Engine.Tasks.EndCacheUpdateTask();
            endTask.SetContext(context);
            list.Add(endTask);

            return list;
        }
        /// <summary>
        /// Files are sorted case-insensitively by FilePath within each project, but projects keep
        /// their solution order and are not merged. For example, a project holding "b.cs" and
        /// "A.cs" yields A.cs then b.cs. Comparer&lt;object&gt;.Default places a null file before
        /// any non-null one.
        /// </summary>
        private IEnumerable<BackgroundTaskBase> GetWorkItemsForCacheUpdate(SolutionElement solution, ITaskProgress progress)
        {
            Comparison<SourceFile> comparison =
                (first, second) => 
                {
                    if (first == null || second == null)
                        return Comparer<object>.Default.Compare(first, second);
                    else
                        return String.Compare(first.FilePath, second.FilePath, true);
                };

            var list = new List<SourceFile>();
            foreach (ProjectElement item in solution.ProjectElements)
            {
                var projectFiles = new List<SourceFile>();
                foreach (SourceFile fileNode in item.AllFiles)
                    projectFiles.Add(fileNode);

                projectFiles.Sort(comparison);
                list.AddRange(projectFiles);
            }

            return GetWorkItemsForCacheUpdate(list, progress);
        }

        /// <summary>
        /// The delegate runs later on the background thread, so _Solution and _SolutionCache are
        /// read when it runs, not when the search is requested. If no solution is open by then, the
        /// sync task is still queued before the exception is thrown. Otherwise the sync task is
        /// queued after the search task, and the completion callback receives searchTask.Result
        /// when the search raises Completed.
        /// </summary>
        private void EnqueueDuplicateCodeSearchTask(ITaskProgress taskProgress, Action<DuplicateCodeSearchTaskResult> completeAction, ThreadSyncTaskObject syncTask)
        {
            Action<int> enqueue =
                (a) =>
                {
                    if (_Solution == null || _SolutionCache == null)
                    {
                        base.EnqueueTask(syncTask);
                        throw new InvalidOperationException("No solution opened");
                    }

                    var searchTask = new Engine.Tasks.DuplicateCodeSearchTask(_Solution, _SolutionCache, taskProgress);
                    searchTask.Completed +=
                        (s, args) =>
                        {
                            if (completeAction != null)
                                completeAction(searchTask.Result);
                        };

                    base.EnqueueTask(searchTask);
                    base.EnqueueTask(syncTask);
                };

            base.EnqueueTask(enqueue, 0);
        }

        protected override BackgroundTaskThread CreateBackgroundTaskThread()
        {
            return new DuplicateCodeEngineThread();
        }
        /// <summary>
        /// Stopping the engine also closes any open solution and its cache.
        /// </summary>
        protected override void OnStop()
        {
            CloseSolution();
        }

        /// <summary>
        /// Can return null when no solution is open; it is the same instance the queued tasks work
        /// on.
        /// </summary>
        public SolutionDuplicateCodeCache GetSolutionCache()
        {
            lock (base.SyncRoot)
            {
                return _SolutionCache;
            }
        }

        /// <summary>
        /// Does nothing when no solution is open.
        /// </summary>
        public void ReleaseUnusedData()
        {
            lock (base.SyncRoot)
            {
                if (_SolutionCache == null)
                    return;

                _SolutionCache.ReleaseUnusedData();
            }
        }
        public void ReleaseUnusedData(TimeSpan timeframe)
        {
            lock (base.SyncRoot)
            {
                if (_SolutionCache == null)
                    return;

                _SolutionCache.ReleaseUnusedData(timeframe);
            }
        }

        public void OpenSolution(SolutionElement solution)
        {
            OpenSolution(solution, null);
        }
        /// <summary>
        /// A null solution returns before the active check, so it never throws. Only the first
        /// opened solution is kept until CloseSolution.
        /// </summary>
        public void OpenSolution(SolutionElement solution, ITaskProgress progress)
        {
            if (solution == null)
                return;

            lock (base.SyncRoot)
            {
                if (base.IsActive == false)
                    throw new InvalidOperationException("Engine is not started");

                if (_Solution != null)
                    return;

                _Solution = solution;
                SubscribeSolutionEvents(solution);
                CreateSolutionCache();

                EnqueueCacheUpdateWorkItems(solution, progress);
            }
        }
        public void SyncSourceFileData(SourceFile fileNode)
        {
            SyncSourceFileData(fileNode, null);
        }
        /// <summary>
        /// Throws when inactive; with no open cache the request is silently dropped.
        /// </summary>
        public void SyncSourceFileData(SourceFile fileNode, ITaskProgress progress)
        {
            if (fileNode == null)
                return;

            lock (base.SyncRoot)
            {
                if (base.IsActive == false)
                    throw new InvalidOperationException("Engine is not started");

                if (_SolutionCache == null)
                    return;

                EnqueueCacheUpdateWorkItems(fileNode, progress);
            }
        }

        private void RestartThread()
        {
            base.Thread.Stop();
            base.Thread.Start();
        }

        /// <summary>
        /// Throws when inactive and does nothing when no solution is open. The background thread is
        /// restarted first, then the event handler is detached, the solution reference cleared and
        /// the cache closed, all under SyncRoot.
        /// </summary>
        public void CloseSolution()
        {
            lock (base.SyncRoot)
            {
                if (base.IsActive == false)
                    throw new InvalidOperationException("Engine is not started");

                if (_Solution == null)
                    return;

                RestartThread();

                UnSubscribeSolutionEvents(_Solution);
                _Solution = null;

                if (_SolutionCache == null)
                    return;

                _SolutionCache.Close();
                _SolutionCache = null;
            }
        }

        /// <summary>
        /// Returns the sync object at once; the search is only queued here, and the callback runs
        /// when the search task completes.
        /// </summary>
        public ITaskSyncObject SearchForDuplicateCodeAsync(ITaskProgress taskProgress, Action<DuplicateCodeSearchTaskResult> completeAction)
        {
            lock (base.SyncRoot)
            {
                if (base.IsActive == false)
                    throw new InvalidOperationException("Engine is not started");

                var syncTask = new ThreadSyncTaskObject();
                EnqueueDuplicateCodeSearchTask(taskProgress, completeAction, syncTask);
                return syncTask;
            }
        }
        /// <summary>
        /// Blocks the caller until the sync object is signalled. SearchForDuplicateCodeAsync either
        /// throws or returns a new object, so sync is never null here.
        /// </summary>
        public void SearchForDuplicateCode(ITaskProgress taskProgress, Action<DuplicateCodeSearchTaskResult> completeAction)
        {
            var sync = SearchForDuplicateCodeAsync(taskProgress, completeAction);
            if (sync != null)
                sync.WaitOne();
        }

        public static void RegisterSettingsProvider(IDuplicateCodeSettingsProvider settingsProvider)
        {
            _SettingsProvider = settingsProvider;
        }
        public static IDuplicateCodeSettingsProvider GetSettingsProvider()
        {
            return _SettingsProvider;
        }

        /// <summary>
        /// Neither locks SyncRoot nor checks IsActive; the field is copied into a local so the null
        /// check and the call use the same reference.
        /// </summary>
        public void RemoveFilesFromCache(IEnumerable<SourceFile> files)
        {
            var cache = _SolutionCache;
            if (cache == null) return;
            cache.RemoveFiles(files);
        }
    }
}
