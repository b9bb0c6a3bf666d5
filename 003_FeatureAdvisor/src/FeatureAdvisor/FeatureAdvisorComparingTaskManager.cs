/*
 * Keeps one shared list of comparing tasks and a below-normal-priority background thread that,
 * about once a second, stops any task whose time stamp is more than five seconds old. Tasks enter
 * through AddTask, which subscribes to their Finished event so they leave the list when they
 * finish. Stop halts every pending task and releases the instance so the worker loop ends. All
 * access to the list goes through the one static lock.
 */
namespace FeatureAdvisor {
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.Wizards;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class FeatureAdvisorComparingTaskManager {
        private const int TIMEOUT = 0x1388;
        private List<FeatureAdvisorComparingTask> _Tasks = new List<FeatureAdvisorComparingTask>();
        private static bool _StopWork;
        private static FeatureAdvisorComparingTaskManager _Instance;
        private static object _SyncObject = new object();

        private FeatureAdvisorComparingTaskManager() {
            _StopWork = false;
            // The thread starts while the Instance getter still holds the lock, so Work blocks on
            // that lock until _Instance has been assigned, and only then picks up this object.
            new Thread(new ThreadStart(FeatureAdvisorComparingTaskManager.Work)) { Priority = ThreadPriority.BelowNormal, Name = "FeatureAdvisorComparingTaskManager" }.Start();
        }

        /// <summary>
        /// The comparison is strict: a task stamped 5000 ms ago is kept, and one stamped 5001 ms
        /// ago times out.
        /// </summary>
        private static bool CheckTimeout(DateTime now, FeatureAdvisorComparingTask task) {
            if (now.Subtract(task.TimeStamp).TotalMilliseconds > 5000.0) {
                return true;
            }
            return false;
        }

        private void ehTaskFinished(FeatureAdvisorComparingTask task) {
            lock (_SyncObject) {
                LogBase<Log>.SendMsg("Feature Advisor : Task finished {0}...", new object[] { task.GetHashCode() });
                this._Tasks.Remove(task);
            }
        }

        public static FeatureAdvisorComparingTaskManager Instance {
            get {
                lock (_SyncObject) {
                    if (_Instance == null) {
                        _Instance = new FeatureAdvisorComparingTaskManager();
                    }
                    return _Instance;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. A timed-out task is only told to stop here; it stays in the
        /// list until its Finished event removes it.
        /// </summary>
        private static void ProcessQueue() {
            lock (_SyncObject) {
                DateTime now = DateTime.Now;
                foreach (FeatureAdvisorComparingTask task in Instance._Tasks) {
                    try {
                        if (!CheckTimeout(now, task)) {
                            continue;
                        }
                        LogBase<Log>.SendMsg("Feature Advisor : Stop Task {0}...", new object[] { task.GetHashCode() });
                        task.Stop();
                    } catch (Exception exception) {
                        LogBase<Log>.SendException(exception);
                    }
                }
            }
        }

        public void AddTask(FeatureAdvisorComparingTask task) {
            lock (_SyncObject) {
                LogBase<Log>.SendMsg("Feature Advisor : Task added {0}...", new object[] { task.GetHashCode() });
                // This subscription is what later removes the task from the list, through
                // ehTaskFinished.
                task.Finished += new FeatureAdvisorComparingTaskFinishedEventHandler(this.ehTaskFinished);
                this._Tasks.Add(task);
            }
        }

        public static void Stop() {
            lock (_SyncObject) {
                if (_Instance != null) {
                    // The copy lets ehTaskFinished remove entries while this loop runs, should a
                    // task report Finished on this thread during its Stop.
                    foreach (FeatureAdvisorComparingTask task in _Instance._Tasks.ToArray()) {
                        try {
                            task.Stop();
                        } catch (Exception exception) {
                            LogBase<Log>.SendException(exception);
                        }
                    }
                    _StopWork = true;
                    _Instance = null;
                }
            }
        }

        private static void Work() {
            FeatureAdvisorComparingTaskManager manager;
            lock (_SyncObject) {
                manager = _Instance;
            }
            // Ends once Stop has run, or once the instance this thread was started for has been
            // cleared or replaced.
            while (!_StopWork && manager == _Instance) {
                ProcessQueue();
                Thread.Sleep(0x3e8);
            }
        }
    }
}
