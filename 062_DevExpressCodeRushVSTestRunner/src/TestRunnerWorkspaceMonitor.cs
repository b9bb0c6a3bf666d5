/*
 * Watches workspace changes and debounces them. Each change event stops a two-second timer,
 * records the change with the processor and restarts the timer, so the processor's Execute runs
 * only after two seconds without further changes. Start must come before any events, because it
 * creates the timer and subscribes the handler, and it runs a full discovery if a solution is
 * already loaded. The plugin initialization callback runs once, on the first change event.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TestRunner.Core;
using Microsoft.CodeAnalysis;
using System;
using System.Threading;
using System.Timers;

namespace DevExpress.CodeRush.VSTestRunner {
    public class TestRunnerWorkspaceMonitor {
        System.Timers.Timer idleTimer;
        ITestRunnerService testRunnerServices;
        IWorkspaceServices workspaceServices;
        Action initializePluginAction;
        bool callBackPerformed;
        WorkspaceChangedProcessor processor = new WorkspaceChangedProcessor();

        /// <summary>
        /// Timers.Timer repeats by default, so it is stopped before executing so that one burst of
        /// changes leads to one run. It fires on a thread-pool thread, hence the lock shared with
        /// the change handler.
        /// </summary>
        void ehIdleTimerElapsed(object sender, ElapsedEventArgs e) {
            lock(idleTimer) {
                idleTimer.Stop();
            }
            processor.Execute(testRunnerServices, workspaceServices.GetActiveWorkspace());
        }

        /// <summary>
        /// The flag is set before the call, so a callback that throws is logged and never retried.
        /// </summary>
        void PerformInitializeTestRunnerServiceCallback() {
            if(callBackPerformed || initializePluginAction == null) {
                return;
            }
            try {
                callBackPerformed = true;
                initializePluginAction();
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
            try {
                PerformInitializeTestRunnerServiceCallback();
                lock(idleTimer) {
                    idleTimer.Stop();
                }
                var service = TestRunnerService;
                var solution = e.NewSolution;
                // Removed projects and documents, and the previous version of changed documents,
                // are read from the old solution, because the new solution lacks them or holds
                // only the new text. Removed or cleared solutions are flagged with true.
                switch(e.Kind) {
                    case WorkspaceChangeKind.SolutionRemoved:
                    case WorkspaceChangeKind.SolutionCleared:
                        processor.SolutionUpdated(true);
                        break;
                    case WorkspaceChangeKind.SolutionReloaded:
                    case WorkspaceChangeKind.SolutionAdded:
                    case WorkspaceChangeKind.SolutionChanged:
                        processor.SolutionUpdated(false);
                        break;
                    case WorkspaceChangeKind.ProjectAdded:
                    case WorkspaceChangeKind.ProjectChanged:
                    case WorkspaceChangeKind.ProjectReloaded:
                        processor.ProjectChanged(solution.GetProject(e.ProjectId), false);
                        break;
                    case WorkspaceChangeKind.ProjectRemoved:
                        processor.ProjectChanged(e.OldSolution.GetProject(e.ProjectId), true);
                        break;
                    case WorkspaceChangeKind.DocumentAdded:
                        processor.DocumentAdded(e.NewSolution.GetDocument(e.DocumentId));
                        break;
                    case WorkspaceChangeKind.DocumentReloaded:
                    case WorkspaceChangeKind.DocumentChanged:
                        processor.DocumentChanged(e.OldSolution.GetDocument(e.DocumentId));
                        break;
                    case WorkspaceChangeKind.DocumentRemoved:
                        processor.DocumentRemoved(e.OldSolution.GetDocument(e.DocumentId));
                        break;
                    default:
                        break;
                }
                lock(idleTimer) {
                    idleTimer.Start();
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        ITestRunnerService TestRunnerService => testRunnerServices;

        public void Start(ITestRunnerService testRunnerServices, IWorkspaceServices workspaceServices, Action initializePluginAction) {
            // Returns without doing anything if any argument is null, which leaves the monitor
            // unsubscribed.
            if(testRunnerServices == null || workspaceServices == null || initializePluginAction == null) {
                return;
            }
            this.initializePluginAction = initializePluginAction;
            this.testRunnerServices = testRunnerServices;
            this.workspaceServices = workspaceServices;
            idleTimer = new System.Timers.Timer();
            idleTimer.Interval = 2000;
            // The timer starts stopped and is first started by a change event.
            idleTimer.Stop();
            idleTimer.Elapsed += ehIdleTimerElapsed;

            var workspace = workspaceServices.GetActiveWorkspace();
            workspaceServices.WorkspaceChanged += ehWorkspaceChanged;
            if(workspace.CurrentSolution != null && workspace.CurrentSolution.Workspace != null) {
                ((IStandaloneTestRunnerService)testRunnerServices).DiscoverAllTests();
            }
        }

        /// <summary>
        /// Unsubscribes and drops the timer, while the processor and stored services are kept. Does
        /// nothing if Start never stored the services.
        /// </summary>
        public void Stop() {
            if(testRunnerServices == null) {
                return;
            }
 
            if(workspaceServices != null) {
                workspaceServices.WorkspaceChanged -= ehWorkspaceChanged;
            }

            if(idleTimer != null) {
                idleTimer.Stop();
                idleTimer.Elapsed -= ehIdleTimerElapsed;
                idleTimer = null;
            }
        }
    }
}
