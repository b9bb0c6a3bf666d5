/*
 * Runs an overload lookup off the calling thread and passes its result to a callback. Each new
 * request is chained after the previous one, so requests run one at a time in call order. Stop
 * cancels and drops the chain, so the next request starts a new task.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Intellisense.UI
{
    class OverloadsCollector : IOverloadsCollector
    {
        protected Task task;
        private CancellationTokenSource cancellationTokenSource;
        public void CollectOverloads(Func<IEnumerable<IMethod>> getOverloadsFunc, Action<IEnumerable<IMethod>> setOverloadsAction)
        {
            if (getOverloadsFunc == null || setOverloadsAction == null)
                return;
            // Exceptions are logged inside the action, so a failing lookup does not fault the task
            // that the next request chains onto.
            Action action = new Action(() =>
            {
                try
                {
                    IEnumerable<IMethod> overloads = getOverloadsFunc();
                    setOverloadsAction(overloads);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            });
            lock (this)
            {
                if (this.task != null)
                    task = task.ContinueWith(t => action());
                else
                {
                    cancellationTokenSource = new CancellationTokenSource();
                    task = Task.Factory.StartNew(action, this.cancellationTokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Cancelling only keeps the first action from starting if it is still queued. Dropping the
        /// task reference lets running or chained work finish on its own.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();
                cancellationTokenSource = null;
                task = null;
            }
        }
    }
}
