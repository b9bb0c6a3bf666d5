/*
 * Runs a synchronous duplicate-code search over a solution. It either builds a fresh
 * SolutionDuplicateCodeCache by updating it one project at a time or uses a cache that is passed
 * in, then runs a fixed pipeline of seven search actions against one shared context, writing
 * progress and timing messages. The clusters left in the context are copied into the result only
 * when every action finishes without cancellation or exception.
 */
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions;
using DevExpress.ZenmeRix.Win32;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeSearcher
    {
        /// <summary>
        /// Yields the actions in the order they are run, each against the same context: vector
        /// generation and hashing, then grouping, close matching, and removal of intersecting,
        /// empty and nested clusters.
        /// </summary>
        private IEnumerable<DuplicateCodeSearcherAction> GetSearcherActions()
        {
            yield return new GenerateCharacteristicVectorsAction();
            yield return new GenerateCharacteristicVectorsHashesAction();
            yield return new GroupDuplicateCodeClustersAction();
            yield return new PerformClustersCloseMatchingAction();
            yield return new RemoveClustersIntersectingItemsAction();
            yield return new RemoveEmptyClustersAction();
            yield return new RemoveNestedClustersAction();
        }

        /// <summary>
        /// Any exception from the action is written to the progress messages and swallowed, and the
        /// finally block reports the elapsed time even on failure. The int argument is always 0.
        /// </summary>
        private void DoTimedAction(ITaskProgress progress, string msg, Action<int> action)
        {
            if (progress != null)
                progress.ShowMessage(msg);

            HighResolutionTimer timer = HighResolutionTimer.StartNew();
            try
            {
                action(0);
            }
            catch (Exception ex)
            {
                LogException(progress, ex);
            }
            finally
            {
                var time = timer.Stop();
                LogActionTime(progress, time);
            }
        }
        private void LogActionTime(ITaskProgress progress, double time)
        {
            if (progress == null)
                return;

            progress.ShowMessage(String.Format("Done in {0} sec", time));
            progress.ShowMessage(String.Empty);
        }
        /// <summary>
        /// Writes the message, source and stack trace for the exception and then recurses through
        /// each inner exception in turn.
        /// </summary>
        private void LogException(ITaskProgress progress, Exception ex)
        {
            if (progress == null || ex == null)
                return;

            progress.ShowMessage(ex.Message);
            progress.ShowMessage(ex.Source);
            progress.ShowMessage(ex.StackTrace);

            if (ex.InnerException != null)
                LogException(progress, ex.InnerException);
        }

        /// <summary>
        /// Builds a new cache that is separate from any engine's cache. It counts CacheItemUpdated
        /// events through the handler, which is detached once every project has been updated.
        /// </summary>
        private SolutionDuplicateCodeCache UpdateDuplicateCodeDataCache(SolutionElement solution, ITaskProgress progress)
        {
            if (progress != null)
                progress.ShowMessage("Updating duplicate code data cache...");

            HighResolutionTimer timer = HighResolutionTimer.StartNew();

            var updatedCacheItems = 0;
            var solutionCache = new SolutionDuplicateCodeCache();
            EventHandler<FileCacheUpdatedEventArgs> ehAfterCacheUpdated =
                (s, ea) =>
                {
                    updatedCacheItems++;
                    if (progress != null)
                        progress.ShowMessage(String.Format("Updated {0}", ea.Item.FileName));
                };

            solutionCache.CacheItemUpdated += ehAfterCacheUpdated;

            foreach (ProjectElement project in solution.AllProjects)
                solutionCache.UpdateCache(project);

            solutionCache.CacheItemUpdated -= ehAfterCacheUpdated;

            var time = timer.Stop();
            if (progress != null)
            {
                progress.ShowMessage(String.Format("Updated {0} items", updatedCacheItems));
                progress.ShowMessage(String.Format("Done in {0} sec", time));
                progress.ShowMessage(String.Empty);
            }

            return solutionCache;

        }

        /// <summary>
        /// Progress is first started with the solution's file count, and the overload below
        /// restarts it with the number of search actions.
        /// </summary>
        public DuplicateCodeSearchTaskResult FindDuplicateCodeInsideSolution(SolutionElement solution, ITaskProgress progress)
        {
            if (solution == null)
                return null;

            var fileElements = new List<SourceFile>();
            foreach (SourceFile file in solution.AllFiles)
                fileElements.Add(file);

            if (progress != null)
                progress.Start(fileElements.Count);

            var solutionCache = UpdateDuplicateCodeDataCache(solution, progress);

            return FindDuplicateCodeInsideSolution(solution, solutionCache, progress);
        }
        /// <summary>
        /// Returns null when either argument is null; otherwise it always returns a result, which
        /// is empty when the pipeline is interrupted or its setup throws.
        /// </summary>
        public DuplicateCodeSearchTaskResult FindDuplicateCodeInsideSolution(SolutionElement solution, SolutionDuplicateCodeCache solutionCache, ITaskProgress progress)
        {
            if (solution == null || solutionCache == null)
                return null;

            var result = new DuplicateCodeSearchTaskResult();
            var context = new DuplicateCodeSearcherActionContext();
            context.Solution = solution;
            context.SolutionCache = solutionCache;
            context.Progress = progress;
            DoTimedAction(progress, "Searching for duplicate code...",
                (a) =>
                {
                    var actions = GetSearcherActions();
                    var actionsList = new List<DuplicateCodeSearcherAction>(actions);
                    if (progress != null)
                        progress.Start(actionsList.Count);

                    var isInterrupted = false;
                    foreach (var action in actionsList)
                    {
                        try
                        {
                            action.Run(context);

                            if (progress != null)
                            {
                                progress.UpdateProgress();
                                // Cancellation is checked only after an action finishes, and only
                                // when a progress object is supplied.
                                if (progress.IsCancelled)
                                {
                                    isInterrupted = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from an action are sent to the log rather than to the
                            // progress messages, and they stop the remaining actions.
                            LogBase<Log>.SendException(ex);
                            isInterrupted = true;
                            break;
                        }
                    }

                    // An interrupted run discards whatever clusters the completed actions had
                    // produced.
                    if (!isInterrupted)
                    {
                        var clusters = context.Clusters;
                        if (progress != null)
                            progress.ShowMessage(String.Format("Found {0} clusters", clusters.Count));

                        result.AddClusters(clusters);
                    }
                });

            return result;
        }

    }
}
