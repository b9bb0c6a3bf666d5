/*
 * Lets a component start reference searches and receive the results as ordinary .NET events.
 * FindReferencesAsync packs the declaration, the scopes, the provider itself as listener and an
 * optional ISynchronizeInvoke into an AsyncFarRequest. It hands that request to the shared
 * AsyncFarEngine queue and returns without waiting. The engine later calls back through the
 * explicit IAsyncFarListener methods. Each of these raises the matching event, directly on the
 * calling thread or, when a sync object was given, through its Invoke so that handlers run on that
 * object's thread.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing.Design;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    public class AsyncFarProvider : ProviderBase, IAsyncFarListener
    {
        /// <summary>
        /// Creates a new instance of the AsyncFarProvider class
        /// </summary>
        public AsyncFarProvider()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of the AsyncFarProvider class, adding it to the specified container interface
        /// </summary>
        public AsyncFarProvider(IContainer container)
            : base()
        {
            // Adds the provider to the given container's components; a null container throws
            // NullReferenceException here.
            container.Add(this);
        }

        #region Events
        /// <summary>
        /// Raised when asynchronous search is started
        /// </summary>
        [Category("ZenmeRix"),
        Description("Fired when asynchronous search is started.")]
        public event FarStartHandler Start;

        /// <summary>
        /// Raised when asynchronous search is stopped
        /// </summary>
        [Category("ZenmeRix"),
        Description("Fired when asynchronous search is stopped.")]
        public event FarStopHandler Stop;

        /// <summary>
        /// Raised when new reference is found
        /// </summary>
        [Category("ZenmeRix"),
        Description("Fired when new reference is found.")]
        public event FarReferenceFoundHandler ReferenceFound;

        /// <summary>
        /// Raised when asynchronous search is aborted
        /// </summary>
        [Category("ZenmeRix"),
        Description("Fired when asynchronous search is aborted.")]
        public event EventHandler Abort;
        #endregion

        #region IAsyncFarListener Members

        /// <summary>
        /// An event with no subscribers is skipped, so no marshalling call is made. With a sync
        /// object, Invoke blocks the calling thread until the handler has run on the sync object's
        /// thread.
        /// </summary>
        void IAsyncFarListener.OnStart(ISynchronizeInvoke sync, IElement declaration)
        {
            if (Start == null)
                return;

            if (sync == null)
                Start(this, declaration);
            else
                sync.Invoke(Start, new object[] { this, declaration });
        }

        /// <summary>
        /// Raised once for each reference as it arrives, under the same direct-or-marshalled rule
        /// as OnStart.
        /// </summary>
        void IAsyncFarListener.OnReferenceFound(ISynchronizeInvoke sync, IElement reference)
        {
            if (ReferenceFound == null)
                return;

            if (sync == null)
                ReferenceFound(this, reference);
            else
                sync.Invoke(ReferenceFound, new object[] { this, reference });
        }

        void IAsyncFarListener.OnStop(ISynchronizeInvoke sync, IElementCollection references)
        {
            if (Stop == null)
                return;

            if (sync == null)
                Stop(this, references);
            else
                sync.Invoke(Stop, new object[] { this, references });
        }

        /// <summary>
        /// Abort carries no data, so handlers receive EventArgs.Empty on either path.
        /// </summary>
        void IAsyncFarListener.OnAbort(ISynchronizeInvoke sync)
        {
            if (Abort == null)
                return;

            if (sync == null)
                Abort(this, EventArgs.Empty);
            else
                sync.Invoke(Abort, new object[] { this, EventArgs.Empty });
        }
        #endregion

        /// <summary>
        /// Wraps the single scope in a one-element collection and queues it like the collection
        /// overload.
        /// </summary>
        public void FindReferencesAsync(ISynchronizeInvoke sync, IElement scope, IElement declaration)
        {
            IElementCollection scopes = new IElementCollection();
            scopes.Add(scope);
            FindReferencesAsync(sync, scopes, declaration);
        }

        /// <summary>
        /// Queues the search and returns at once; results arrive only through the events above. The
        /// provider is set as its own listener, so every event for this request is raised on this
        /// instance. A null sync makes handlers run on whatever thread the engine calls from.
        /// </summary>
        public void FindReferencesAsync(ISynchronizeInvoke sync, IElementCollection scopes, IElement declaration)
        {
            AsyncFarRequest request = new AsyncFarRequest(declaration, scopes);
            request.Listener = this;
            request.SyncObject = sync;
            AsyncFarEngine.Instance.FindReferencesAsync(request);
        }

        #region Language routines
        /// <summary>
        /// With no LanguageSupported handler, every language ID is accepted. With a handler, the
        /// Handled flag it leaves on the args alone decides the answer.
        /// </summary>
        public override bool IsLanguageSupported(string languageID)
        {
            bool handled = true;
            if (LanguageSupported != null)
            {
                LanguageSupportedEventArgs args = GetLanguageSupportedArgs(languageID);
                LanguageSupported(args);
                handled = args.Handled;
            }
            return handled;
        }
        #endregion

        protected internal override string ExtensionCategory
        {
            get { return "AsyncFar"; }
        }

        /// <summary>
        /// Handle this optional event if you want to restrict your 
        /// string provider to one or more programming languages.  
        /// If you do not handle this event, the ZenmeRix makes your 
        /// string provider available in all programming languages.
        /// </summary>
        [Category("ZenmeRix"),
        Description("Handle this optional event if you want to restrict your string provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your string provider available in all programming languages.")]
        public event DevExpress.CodeRush.Core.LanguageSupportedEventHandler LanguageSupported;
    }

    /// <summary>
    /// Describes one queued search: the declaration to look for, where to look, who to notify and
    /// which thread to notify on. The engine reads all four fields when it runs the request.
    /// </summary>
    public class AsyncFarRequest
    {
        private IElement _Target;
        private IElementCollection _Scopes;
        private IAsyncFarListener _Listener;
        private ISynchronizeInvoke _SyncObject;

        public AsyncFarRequest()
        {
        }

        public AsyncFarRequest(IElement target, IElementCollection scopes)
        {
            _Target = target;
            _Scopes = scopes;
        }

        public IElement Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Created on first read, so the engine can enumerate it without a null check. There is no
        /// setter, so the constructor's list, or this lazily made one, is the only list.
        /// </summary>
        public IElementCollection Scopes
        {
            get
            {
                if (_Scopes == null)
                    _Scopes = new IElementCollection();
                return _Scopes;
            }
        }

        /// <summary>
        /// May stay null, in which case the engine runs the search but reports nothing.
        /// </summary>
        public IAsyncFarListener Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }

        public ISynchronizeInvoke SyncObject
        {
            get { return _SyncObject; }
            set { _SyncObject = value; }
        }
    }
}
