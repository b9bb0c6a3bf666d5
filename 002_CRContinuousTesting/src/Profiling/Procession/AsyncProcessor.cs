/*
 * Decouples receiving profiler data from interpreting it. Process queues non-empty arrays from any
 * thread, and Start runs a background thread that drains the queue and feeds every ID to the
 * result builder, sleeping 1 ms when the queue is empty. Stop only sets a flag. The worker then
 * drains what is left, raises Processed once with the builder's result, drops the queue and exits.
 * The builder is touched only on the worker thread, and Processed handlers run on it as well.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;

namespace CR_ContinuousTesting.Profiling.Procession {
    public class AsyncProcessor : IProcessor {
        const string STR_CommincationProcessorThread = "Communication Processor Thread";

        readonly IResultBuilder builder;
        /// <summary>
        /// Volatile so the worker loop sees the flag set by Stop without caching it.
        /// </summary>
        volatile bool shouldTerminate;

        ConcurrentQueue<MaskedFunctionID[]> queue;

        public event EventHandler<ResultReceivedEventArgs> Processed;

        void Clear() {
            queue = null;
        }

        void ProcessData(MaskedFunctionID[] data) {
            if(data == null || data.Length == 0)
                return;

            for(int i = 0; i < data.Length; i++) {
                builder.Process(data[i]);
            }
        }
        void ProcessActionHandler() {
            while(true) {
                MaskedFunctionID[] data;
                while(queue.TryDequeue(out data))
                    ProcessData(data);

                // The second drain picks up arrays that were enqueued between the first drain and
                // the flag check, so nothing queued before Stop is lost.
                if(shouldTerminate) {
                    while(queue.TryDequeue(out data))
                        ProcessData(data);
                    OnProcessed(builder.GetResult());
                    Clear();
                    return;
                }
                Thread.Sleep(1);
            }
        }
        void StartThread(string name, Action action) {
            Thread thread = new Thread(new ThreadStart(action));
            thread.Name = name;
            // A background thread will not keep the process alive if Stop is never called.
            thread.IsBackground = true;
            thread.Start();
        }

        protected virtual void OnProcessed(IResult result) {
            // Copying to a local means a handler that unsubscribes concurrently cannot leave a
            // null delegate to be invoked.
            EventHandler<ResultReceivedEventArgs> handler = Processed;
            if(handler != null)
                handler(this, new ResultReceivedEventArgs(result));
        }

        public AsyncProcessor(IResultBuilder builder) {
            this.builder = builder;
            this.queue = new ConcurrentQueue<MaskedFunctionID[]>();
        }

        #region IProcessor Members
        public void Process(MaskedFunctionID[] data) {
            if(data == null || data.Length == 0)
                return;
            queue.Enqueue(data);
        }
        public void Start() {
            StartThread(STR_CommincationProcessorThread, ProcessActionHandler);
        }
        public void Stop() {
            shouldTerminate = true;
        }
        #endregion
    }
}
