/*
 * Holds a queue of InvokeCallbackEntry items and a SynchronizationContext. Each property access
 * locks this instance.
 */
using System.Collections.Generic;
using System.Threading;
using DevExpress.ZenmeRix.Threading;

namespace DX_ProgressEngine
{
    //---------------------------------------------------------------------------
    public class SyncInfo
    {
        private Queue<InvokeCallbackEntry> _InvokeCallbackQueue = new Queue<InvokeCallbackEntry>();
        public Queue<InvokeCallbackEntry> CallbackQueue
        {
            get
            {
                // The lock covers only fetching the queue reference; enqueue and dequeue on the
                // returned queue happen outside it.
                lock (this)
                {
                    return _InvokeCallbackQueue;
                }
            }
        }
        //-----------------------------------------------------------------------
        private SynchronizationContext _SyncContext = null;
        public SynchronizationContext SynchronizationContext
        {
            get
            {
                lock (this)
                {
                    return _SyncContext;
                }
            }
            set
            {
                lock (this)
                {
                    _SyncContext = value;
                }
            }
        }
    }
}
