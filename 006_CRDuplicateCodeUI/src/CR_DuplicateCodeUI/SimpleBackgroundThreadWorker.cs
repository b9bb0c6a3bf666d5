/*
 * Runs one action on a new thread and raises Started, Progress and Stopped through the given
 * ISynchronizeInvoke, so handlers run on that object's thread. A subclass's action reports through
 * StartWork and ProgressWork, and Stopped follows automatically when the action ends. The action
 * and every callback run inside a try/catch that passes exceptions to LogException, which does
 * nothing unless overridden. Stop only sets a flag that the action must poll through IsStopping.
 */
using System;
using System.ComponentModel;
using System.Threading;
namespace CR_DuplicateCodeUI {
    public class SimpleBackgroundThreadWorker {
        ISynchronizeInvoke _SyncInvoke;
        Thread _WorkThread;
        bool _IsStopping;
        bool _IsWorking;
        BackgroundThreadWorkState _State;
        public SimpleBackgroundThreadWorker(ISynchronizeInvoke syncInvoke) {
            _SyncInvoke = syncInvoke;
        }
        private void InvokeOnStarted(int count) {
            Invoke(delegate {
                this.OnStarted(count);
            });
        }
        private void InvokeOnProgress(int value) {
            Invoke(delegate {
                this.OnProgress(value);
            });
        }
        private void InvokeOnStopped() {
            Invoke(delegate {
                this.OnStopped();
            });
        }
        protected SimpleActionDelegate WrapActionInTryCatch(SimpleActionDelegate action) {
            return delegate {
                RunInTryCatch(action);
            };
        }
        protected void RunInTryCatch(SimpleActionDelegate action) {
            try {
                if(action != null)
                    action();
            }
            catch(Exception ex) {
                LogException(ex);
            }
        }
        /// <summary>
        /// Off the sync object's thread the call is marshalled with Invoke, which waits for
        /// completion; on that thread it runs inline.
        /// </summary>
        protected void Invoke(SimpleActionDelegate action) {
            action = WrapActionInTryCatch(action);
            if(_SyncInvoke.InvokeRequired)
                _SyncInvoke.Invoke(action, new object[0]);
            else
                action();
        }
        protected virtual void LogInfo(string msg, params object[] args) {
        }
        protected virtual void LogException(Exception ex) {
        }
        protected virtual void OnStarted(int workAmount) {
            if(Started != null)
                Started(this, new BackgroundThreadWorkStartedEventArgs(_State, workAmount));
        }
        protected virtual void OnProgress(int value) {
            if(Progress != null)
                Progress(this, value);
        }
        protected virtual void OnStopped() {
            if(Stopped != null)
                Stopped(this, EventArgs.Empty);
        }
        protected void StartWork(int amount) {
            InvokeOnStarted(amount);
        }
        protected void ProgressWork(int index) {
            InvokeOnProgress(index);
        }
        protected void StopWork() {
            InvokeOnStopped();
        }
        public void RunWork(SimpleActionDelegate action, BackgroundThreadWorkState state) {
            // A call made while a run is in progress is ignored.
            if(IsWorking)
                return;
            _WorkThread = new Thread(delegate() {
                _State = state;
                _IsStopping = false;
                _IsWorking = true;
                RunInTryCatch(action);
                _IsWorking = false;
                // Stopped is raised even when the action threw, because RunInTryCatch swallows the
                // exception; _State is cleared only after the handlers have run.
                StopWork();
                _State = null;
            });
            _WorkThread.Start();
        }
        public virtual void Stop() {
            // Cooperative only: the thread keeps running until the action checks IsStopping.
            _IsStopping = true;
        }
        protected bool IsStopping { get { return _IsStopping; } }
        public bool IsWorking { get { return _IsWorking; } }
        public event BackgroundThreadWorkStartedEventHandler Started;
        public event IntValueEventHangler Progress;
        public event EventHandler Stopped;
    }
}
