/*
 * Runs a background task service on its own thread that takes whole ChangeDescriptor objects. For
 * each one it hands the descriptor and its AffectedItems to the handler given at construction. No
 * checking happens here: Enqueue wraps the change in a ChangeQueueWorkerTask, and Execute only
 * reads AffectedItems and raises the callback.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    public class ChangeQueueWorker : BackgroundTaskService
    {
        EventHandler<ChangeCheckedEventArgs> _Handler;
        public ChangeQueueWorker(EventHandler<ChangeCheckedEventArgs> handler)
        {
            _Handler = handler;
        }

        protected override BackgroundTaskThread CreateBackgroundTaskThread()
        {
            return new ChangeQueueWorkerThread();
        }

        public void Enqueue(ChangeDescriptor oldMemberChange)
        {
            EnqueueTask(new ChangeQueueWorkerTask(oldMemberChange, _Handler));
        }

        class ChangeQueueWorkerThread : BackgroundTaskThread
        {
            public ChangeQueueWorkerThread()
                : base("CodeIssue Change Thread")
            { }
        }

        /// <summary>
        /// Each task keeps the handler the worker held when Enqueue was called.
        /// </summary>
        class ChangeQueueWorkerTask : BackgroundTaskBase
        {
            ChangeDescriptor _Descriptor;
            EventHandler<ChangeCheckedEventArgs> _CheckedHandler;
            public ChangeQueueWorkerTask(ChangeDescriptor item, EventHandler<ChangeCheckedEventArgs> handler)
            {
                _Descriptor = item;
                _CheckedHandler = handler;
            }

            /// <summary>
            /// A null descriptor is skipped quietly.
            /// </summary>
            protected override void Execute()
            {
                if (_Descriptor == null)
                    return;

                IEnumerable<ChangeDescriptorItem> checkedItems = _Descriptor.AffectedItems;
                OnChecked(_Descriptor, checkedItems);
            }

            /// <summary>
            /// Nothing is raised when AffectedItems is null or there is no handler; exceptions from
            /// the handler are logged and not rethrown.
            /// </summary>
            void OnChecked(ChangeDescriptor change, IEnumerable<ChangeDescriptorItem> items)
            {
                if (items == null)
                    return;

                EventHandler<ChangeCheckedEventArgs> handler = _CheckedHandler;
                if (handler == null)
                    return;

                try
                {
                    ChangeCheckedEventArgs ea = new ChangeCheckedEventArgs(change, items);
                    handler(this, ea);
                }
                catch (Exception ex)
                {
                    CodeIssuesDiskLog.SendException(ex);
                }
            }
        }
    }
}
