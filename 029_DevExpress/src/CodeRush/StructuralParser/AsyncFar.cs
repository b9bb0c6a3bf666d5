/*
 * Runs reference searches one at a time on a background thread and reports their progress to
 * listeners. AsyncFarEngine is a lazily created singleton. FindReferencesAsync appends a request
 * to a FIFO queue and starts a worker thread if none exists; the worker takes requests in order,
 * marks each as current and runs the searcher on it. The searcher's start, found and stop events
 * go to the current request's IAsyncFarListener together with its sync object. When the queue is
 * empty, the worker clears its thread slot and ends, and the next request starts a new worker. The
 * queue, the thread slot and the current request are guarded by lock(this).
 */
using System.ComponentModel;
using System.Threading;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Listens to asynchronous far events
    /// </summary>
    public interface IAsyncFarListener
    {
        /// <summary>
        /// Raised when asynchronous search is started
        /// </summary>
        void OnStart(ISynchronizeInvoke sync, IElement declaration);

        /// <summary>
        /// Raised when new reference is found
        /// </summary>
        /// <param name="reference">Element wich found as reference - typically old version of element evaluated by far engine</param>
        void OnReferenceFound(ISynchronizeInvoke sync, IElement reference);

        /// <summary>
        /// Raised when asynchronous search is stoped
        /// </summary>
        void OnStop(ISynchronizeInvoke sync, IElementCollection references);

        /// <summary>
        /// Raised when asynchronous search is aborted
        /// </summary>
        void OnAbort(ISynchronizeInvoke sync);
    }

    /// <summary>
    /// Internal - UNSUPPORTED
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AsyncFarEngine
    {
        /// <summary>
        /// A separate lock object is needed because the instance to lock does not exist until it is
        /// created.
        /// </summary>
        private static object _InstanceLock = new object();
        private static AsyncFarEngine _Instance;
        /// <summary>
        /// Subscribed once in the constructor, so every search, whichever request it serves,
        /// reports through the three handlers below.
        /// </summary>
        private ReferenceSearcher _Searcher;
        private Queue _Requests;
        private Thread _Thread;
        private AsyncFarRequest _CurrentRequest;

        private AsyncFarEngine()
        {
            _Searcher = new ReferenceSearcher();
            _Searcher.Start += new FarStartHandler(ehSearcherStart);
            _Searcher.Stop += new FarStopHandler(ehSearcherStop);
            _Searcher.ReferenceFound += new FarReferenceFoundHandler(ehSearcherReferenceFound);
        }

        /// <summary>
        /// Goes through Requests, so the queue is created on the first enqueue.
        /// </summary>
        private void EnqueueRequest(AsyncFarRequest request)
        {
            lock (this)
            {
                Requests.Enqueue(request);
            }
        }

        private AsyncFarRequest DequeueRequest()
        {
            lock (this)
            {
                // Checks the field rather than Requests, so that an engine with nothing queued
                // does not allocate a queue just to report that it is empty.
                if (_Requests == null)
                    return null;

                if (_Requests.Count == 0)
                    return null;

                return Requests.Dequeue() as AsyncFarRequest;
            }
        }

        /// <summary>
        /// Every caller holds the lock; a non-null _Thread means a worker exists, so at most one
        /// worker is started.
        /// </summary>
        private void StartThread()
        {
            if (_Thread != null)
                return;

            _Thread = new Thread(new ThreadStart(AsyncFarHandler));
            _Thread.Name = "Async Far Thread";
            // Marked as background so that a pending search does not keep the process alive at
            // exit.
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        private void StopThread()
        {
            if (_Thread == null)
                return;

            try
            {
                _Thread.Abort();
            }
            finally
            {
                _Thread = null;
            }
        }

        private void StartFarThread()
        {
            lock (this)
            {
                StartThread();
            }
        }

        private void StopFarThread()
        {
            lock (this)
            {
                StopThread();
            }
        }

        private void AsyncFarHandler()
        {
            while (true)
            {
                AsyncFarRequest request;
                // The empty check and the clearing of _Thread happen under one lock. A request
                // enqueued afterwards therefore finds no worker, and StartFarThread starts a new
                // one for it.
                lock (this)
                {
                    request = this.DequeueRequest();
                    if (request == null)
                    {
                        StopThread();
                        return;
                    }
                }
                // Runs outside the lock so that new requests can be enqueued while a search is in
                // progress.
                this.HandleAsyncFarRequest(request);
            }
        }

        private void HandleAsyncFarRequest(AsyncFarRequest request)
        {
            if (request == null)
                return;

            // Set before the search starts, because the event handlers find the listener through
            // CurrentRequest.
            this.CurrentRequest = request;
            try
            {
                IElement target = request.Target;
                IElementCollection scopes = request.Scopes;
                _Searcher.FindLiteReferences(scopes, target);
            }
            finally
            {
                lock (this)
                {
                    // Clears the current request only if it is still this one, since AbortSearcher
                    // may already have cleared it and a restarted worker may have set a newer one.
                    if (_CurrentRequest == request)
                        _CurrentRequest = null;
                }
            }
        }

        /// <summary>
        /// Events that arrive with no current request, or for a request without a listener, are
        /// dropped; the other two handlers follow the same rule.
        /// </summary>
        private void ehSearcherStart(object sender, IElement declaration)
        {
            if (this.CurrentRequest == null)
                return;

            IAsyncFarListener listener = this.CurrentRequest.Listener;
            ISynchronizeInvoke sync = this.CurrentRequest.SyncObject;
            if (listener == null)
                return;

            listener.OnStart(sync, declaration);
        }

        private void ehSearcherStop(object sender, IElementCollection references)
        {
            if (this.CurrentRequest == null)
                return;

            IAsyncFarListener listener = this.CurrentRequest.Listener;
            ISynchronizeInvoke sync = this.CurrentRequest.SyncObject;
            if (listener == null)
                return;

            listener.OnStop(sync, references);
        }

        private void ehSearcherReferenceFound(object sender, IElement reference)
        {
            if (this.CurrentRequest == null)
                return;

            IAsyncFarListener listener = this.CurrentRequest.Listener;
            ISynchronizeInvoke sync = this.CurrentRequest.SyncObject;
            if (listener == null)
                return;

            listener.OnReferenceFound(sync, reference);
        }

        /// <summary>
        /// Does nothing when no request is running or the running request has no listener.
        /// Otherwise the listener hears OnAbort first, then the worker thread is replaced and the
        /// current request is cleared. Requests still in the queue are left for the new thread.
        /// </summary>
        private void AbortSearcher()
        {
            if (this.CurrentRequest == null)
                return;

            IAsyncFarListener listener = this.CurrentRequest.Listener;
            ISynchronizeInvoke sync = this.CurrentRequest.SyncObject;
            if (listener == null)
                return;

            listener.OnAbort(sync);
            lock (this)
            {
                StopThread();
                StartThread();
                this.CurrentRequest = null;
            }
        }

        /// <summary>
        /// Returns immediately; the request waits behind any requests already queued.
        /// </summary>
        public void FindReferencesAsync(AsyncFarRequest request)
        {
            this.EnqueueRequest(request);
            this.StartFarThread();
        }

        public void Abort()
        {
            AbortSearcher();
        }

        private Queue Requests
        {
            get
            {
                if (_Requests == null)
                    _Requests = new Queue();
                return _Requests;
            }
        }

        private AsyncFarRequest CurrentRequest
        {
            get
            {
                lock (this)
                {
                    return _CurrentRequest;
                }
            }
            set
            {
                lock (this)
                {
                    _CurrentRequest = value;
                }
            }
        }

        /// <summary>
        /// Created on first read under _InstanceLock, so concurrent first calls still share one
        /// engine.
        /// </summary>
        public static AsyncFarEngine Instance
        {
            get
            {
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                        _Instance = new AsyncFarEngine();

                    return _Instance;
                }
            }
        }
    }
}
