/*
 * Queues assemblies for loading on a background queue worker and passes that worker's started,
 * finished and per-item events on to subscribers of one shared loader. Start creates a fresh
 * worker and stops any earlier one first. Stop unhooks the worker's events and disposes it. Until
 * Start is called, every AddAssembly overload returns null and queues nothing, and Suspend and
 * Resume do nothing. The worker loads each queued item while holding a lock on that item.
 */
using System;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI
{
    public class AssemblyLoader
    {
        #region Singleton
        /// <summary>
        /// Created once when the type is first used; the static Start and Stop act on this
        /// instance, so all callers share one worker and one set of event subscribers.
        /// </summary>
        static AssemblyLoader _Instance = new AssemblyLoader();
        public static AssemblyLoader Instance
        {
            get { return _Instance; }
        }
        #endregion

        #region Public Events
        public event EventHandler<ProcessingStartedEventArgs> Started;
        public event EventHandler<ProcessingFinishedEventArgs> Finished;
        public event EventHandler<ItemProcessedEventArgs<AssemblyItem>> ItemProcessed;
        #endregion

        #region Private Members
        /// <summary>
        /// Null before Start and after Stop; the public methods check it and return null or do
        /// nothing while it is null.
        /// </summary>
        BackgroungLoader _BackgroundLoader;
        #endregion

        #region Private Event Handlers
        /// <summary>
        /// Re-raises the worker's event with this loader as sender, so subscribers keep their
        /// handlers even when Start replaces the worker.
        /// </summary>
        void ehProcessingFinished(object sender, ProcessingFinishedEventArgs e)
        {
            OnFinished(e);
        }

        void ehProcessingStarted(object sender, ProcessingStartedEventArgs e)
        {
            OnStarted(e);
        }

        void ehItemProcessed(object sender, ItemProcessedEventArgs<AssemblyItem> e)
        {
            OnItemProcessed(e);
        }
        #endregion

        #region Public Event Raisers
        void OnStarted(ProcessingStartedEventArgs e)
        {
            Started?.Invoke(this, e);
        }

        void OnFinished(ProcessingFinishedEventArgs e)
        {
            Finished?.Invoke(this, e);
        }

        void OnItemProcessed(ItemProcessedEventArgs<AssemblyItem> e)
        {
           ItemProcessed?.Invoke(this, e);
        }
        #endregion

        #region Private Methods
        void StartWorker()
        {
            // Stopping first unhooks and disposes the previous worker, so its events no longer
            // reach this loader's subscribers.
            if (_BackgroundLoader != null)
                StopWorker();
            _BackgroundLoader = new BackgroungLoader();
            _BackgroundLoader.ProcessingStarted += new EventHandler<ProcessingStartedEventArgs>(ehProcessingStarted);
            _BackgroundLoader.ProcessingFinished += new EventHandler<ProcessingFinishedEventArgs>(ehProcessingFinished);
            _BackgroundLoader.ItemProcessed += new EventHandler<ItemProcessedEventArgs<AssemblyItem>>(ehItemProcessed);
        }

        void StopWorker()
        {
            if (_BackgroundLoader == null)
                return;
            // Removing with new delegate instances works because delegate equality compares the
            // target object and the method, not the delegate reference.
            _BackgroundLoader.ProcessingStarted -= new EventHandler<ProcessingStartedEventArgs>(ehProcessingStarted);
            _BackgroundLoader.ProcessingFinished -= new EventHandler<ProcessingFinishedEventArgs>(ehProcessingFinished);
            _BackgroundLoader.ItemProcessed -= new EventHandler<ItemProcessedEventArgs<AssemblyItem>>(ehItemProcessed);
            _BackgroundLoader.Dispose();
            _BackgroundLoader = null;
        }
        #endregion

        #region Inner Classes
        public class BackgroungLoader : BackgroundQueueWorker<AssemblyItem>
        {
            protected override void ProcessItemAsync(AssemblyItem item)
            {
                if (item == null)
                    return;

                // Any other code that locks the same item object waits until Load finishes on the
                // worker.
                lock (item)
                    item.Load();
            }

            protected override string ThreadName
            {
                get { return "Decompiler Loader Thread"; }
            }
        }
        #endregion

        #region Public Methods
        public void Suspend()
        {
            if (_BackgroundLoader == null)
                return;
            _BackgroundLoader.Suspend();
        }

        public void Resume()
        {
            if (_BackgroundLoader == null)
                return;
            _BackgroundLoader.Resume();
        }

        /// <summary>
        /// Same as the overload below with no post-load action.
        /// </summary>
        public AssemblyItem AddAssembly(string assembly)
        {
            return AddAssembly(assembly, null);
        }

        public AssemblyItem AddAssembly(string assembly, PostLoadAction postAction)
        {
            // A null or empty path, or no worker, yields null rather than an exception, so callers
            // must check the result before using it.
            if (String.IsNullOrEmpty(assembly) || _BackgroundLoader == null)
                return null;
            AssemblyItem item = new AssemblyItem(assembly, postAction);
            _BackgroundLoader.Enqueue(item);
            return item;
        }

        public AssemblyItem AddAssembly(IMetaDataScope scope)
        {
            if (scope == null || _BackgroundLoader == null)
                return null;
            AssemblyItem item = new AssemblyItem(scope);
            _BackgroundLoader.Enqueue(item);
            return item;
        }

        /// <summary>
        /// Queues an item the caller already built, unchanged, for example to load it again.
        /// </summary>
        public AssemblyItem AddAssembly(AssemblyItem item)
        {
            if (item == null || _BackgroundLoader == null)
                return null;
            _BackgroundLoader.Enqueue(item);
            return item;
        }

        public static void Start()
        {
            _Instance.StartWorker();
        }

        public static void Stop()
        {
            _Instance.StopWorker();
        }

        #endregion

        #region Public Properties
        public bool IsLoading
        {
            // False when no worker exists; otherwise it reports the worker's own IsWorking state.
            get { return _BackgroundLoader != null && _BackgroundLoader.IsWorking; }
        }
        #endregion
    }
}
