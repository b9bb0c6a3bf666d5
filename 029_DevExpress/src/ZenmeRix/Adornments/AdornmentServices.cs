/*
 * Central service that gives each open text document, and each of its views, a set of named
 * adornment holders and decorators, and routes decoration requests to the adornment engine. Holder
 * creators and decorator creators are kept in two lists. Registering a creator stores it for
 * documents set up later and also applies it at once to all open documents.
 * SetAdornmentsHost(TextDocument) replays both lists onto a fresh document host and then wires
 * each view. View holders are copied from the document's holders, so a document must get its
 * holders before its views are set up. The engine sits in a static field, and option or font
 * changes trigger RefreshAll, which invalidates every decorator and then has the decorator manager
 * update.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.ZenmeRix.Adornments
{
    public class AdornmentServices : Service
    {
        /// <summary>
        /// Returned by Name to identify the service.
        /// </summary>
        private const string ExtensionName = "Adornments";


        /// <summary>
        /// Static, so one engine is shared by all instances of the service; Factory,
        /// BindingManager, Update and the Decorate methods all go through it and produce nothing
        /// while it is null.
        /// </summary>
        private static IAdornmentsEngine _Engine;

        /// <summary>
        /// Handed to every decorator this service creates; FinalizeService closes and nulls it,
        /// after which RefreshAll returns at once.
        /// </summary>
        private AdornmentDecoratorManager _DecoratorManager = new AdornmentDecoratorManager();


        /// <summary>
        /// Creators replayed onto each new document host; filled with the ten default layers during
        /// InitializeService and by RegisterAdornmentHolderCreator.
        /// </summary>
        private List<CreateDocumentAdornmentHolderHandler> _AdornmentHolderHandlers = new List<CreateDocumentAdornmentHolderHandler>();
        /// <summary>
        /// Decorator creators replayed onto each new document host by
        /// SetAdornmentsHost(TextDocument).
        /// </summary>
        private List<CreateAdornmentDecoratorHandler> _DocumentAdornmentDecoratorHandlers = new List<CreateAdornmentDecoratorHandler>();

        protected internal override void InitializeService(InitializeCause cause)
        {
            RegisterDefaultDocumentAdornmentHolders();
            RegisterDefaultAdornmentDecorators();
            EventNexus.OptionsChanged += ehOptionsChanged;
            EventNexus.AfterFontAndColorPrefsChanged += ehAfterFontAndColorPrefsChanged;
        }

        /// <summary>
        /// Tears down in reverse order: decorators are closed, the creator lists are emptied so
        /// later document setups register nothing, the shared engine is dropped, and the event
        /// handlers are removed so no refresh runs afterwards.
        /// </summary>
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            if (_DecoratorManager != null) _DecoratorManager.Close();
            _DecoratorManager = null;

            if (_AdornmentHolderHandlers != null)
                _AdornmentHolderHandlers.Clear();
            if (_DocumentAdornmentDecoratorHandlers != null)
                _DocumentAdornmentDecoratorHandlers.Clear();

            _Engine = null;

            EventNexus.OptionsChanged -= ehOptionsChanged;
            EventNexus.AfterFontAndColorPrefsChanged -= ehAfterFontAndColorPrefsChanged;
        }

        /// <summary>
        /// Returns a filled list rather than a lazy sequence, so RefreshAll can walk the same
        /// snapshot twice. A missing Documents service or collection yields an empty array, and
        /// documents that are not TextDocument are skipped.
        /// </summary>
        private IEnumerable<TextDocument> GetAllTextDocuments()
        {
            DocumentServices documents = DevExpress.CodeRush.Core.CodeRush.Documents;
            if (documents == null) return new TextDocument[] { };
            ReadOnlyDocumentCollection allDocuments = documents.AllTextDocuments;
            if (allDocuments == null) return new TextDocument[] { };
            List<TextDocument> textDocuments = new List<TextDocument>();
            foreach (Document document in allDocuments)
            {
                TextDocument textDocument = document as TextDocument;
                if (textDocument != null)
                    textDocuments.Add(textDocument);
            }
            return textDocuments;
        }

        private void RegisterDefaultAdornmentDecorators()
        {
        }

        private void RegisterAdornmentDecorators(TextDocument document, AdornmentDecoratorManager manager, IEnumerable<CreateAdornmentDecoratorHandler> handlers)
        {
            foreach (CreateAdornmentDecoratorHandler handler in handlers)
            {
                RegisterAdornmentDecorator(document, manager, handler);
            }
        }


        /// <summary>
        /// The creator receives the document host and may return null to add nothing; otherwise the
        /// decorator is tied to the shared manager before the host gets it. Any exception,
        /// including one from the creator, is logged and not rethrown, so one failing creator does
        /// not stop the loop in RegisterAdornmentDecorators.
        /// </summary>
        private void RegisterAdornmentDecorator(TextDocument document, AdornmentDecoratorManager manager, CreateAdornmentDecoratorHandler handler)
        {
            if (document == null)
                return;
            try
            {
                DocumentAdornmentsHost host = document.GetAdornmentsHost();
                AdornmentDecorator decorator = handler(host);
                if (decorator != null)
                {
                    decorator.SetManager(manager);
                    host.RegisterDecorator(decorator);
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Ten named layers that every document host gets; AdornmentsHost's AddAdornment shortcuts
        /// target four of them by the same names.
        /// </summary>
        private void RegisterDefaultDocumentAdornmentHolders()
        {
            RegisterDefaultDocumentAdornmentHolder("CR_EditorBackground");
            RegisterDefaultDocumentAdornmentHolder("CR_Editor");
            RegisterDefaultDocumentAdornmentHolder("CR_EditorForeground");
            RegisterDefaultDocumentAdornmentHolder("CR_Outlining");
            RegisterDefaultDocumentAdornmentHolder("CR_EditorIntraText");
            RegisterDefaultDocumentAdornmentHolder("CR_LeftMargin");
            RegisterDefaultDocumentAdornmentHolder("CR_RightMargin");
            RegisterDefaultDocumentAdornmentHolder("CR_BottomMargin");
            RegisterDefaultDocumentAdornmentHolder("CR_TopMargin");
            RegisterDefaultDocumentAdornmentHolder("CR_RightBottomCorner");
        }

        private void RegisterDefaultDocumentAdornmentHolder(string name)
        {
            var handler = CreateDocumentAdornmentHolderHandler(name);
            RegisterAdornmentHolderCreator(handler);
        }

        /// <summary>
        /// The name is captured in the lambda and the host argument is ignored, so each call builds
        /// a new, separate holder for each document.
        /// </summary>
        private CreateDocumentAdornmentHolderHandler CreateDocumentAdornmentHolderHandler(string name)
        {
            return (DocumentAdornmentsHost host) => new DocumentAdornmentsHolder(name);
        }

        private void RegisterDocumentAdornmentHolders(TextDocument document, IEnumerable<CreateDocumentAdornmentHolderHandler> handlers)
        {
            foreach(CreateDocumentAdornmentHolderHandler handler in handlers)
            {
                RegisterDocumentAdornmentHolder(document, handler);
            }
        }

        /// <summary>
        /// Returns the registered holder so the caller can also create view holders from it, or
        /// null when the creator declined or anything threw; exceptions are logged.
        /// </summary>
        private DocumentAdornmentsHolder RegisterDocumentAdornmentHolder(TextDocument document, CreateDocumentAdornmentHolderHandler handler)
        {
            try
            {
                DocumentAdornmentsHost host = document.GetAdornmentsHost();
                DocumentAdornmentsHolder holder = handler(host);
                if (holder != null)
                {
                    host.RegisterHolder(holder);
                }
                return holder;
            }
            catch(Exception e)
            {
                Log.SendException(e);
                return null;
            }
        }

        /// <summary>
        /// Mirrors every holder already on the document host into the view; nothing happens when
        /// the document has no host yet.
        /// </summary>
        private void RegisterTextViewHoldersFromDocument(TextView view, TextDocument document)
        {
            if (view == null || document == null)
                return;
            DocumentAdornmentsHost docHost = document.GetAdornmentsHost();
            if (docHost == null)
                return;
            DocumentAdornmentsHolder[] holders = docHost.GetHolders();
            foreach(DocumentAdornmentsHolder holder in holders)
            {
                RegisterTextViewHolder(view, holder);
            }
        }

        private void RegisterTextViewHolder(IEnumerable<TextView> views, DocumentAdornmentsHolder docHolder)
        {
            foreach (TextView view in views)
            {
                RegisterTextViewHolder(view, docHolder);
            }
        }

        /// <summary>
        /// The view host's RegisterHolder throws on a duplicate name, so running this twice for the
        /// same view and holder logs an exception instead of adding a second holder.
        /// </summary>
        private void RegisterTextViewHolder(TextView view, DocumentAdornmentsHolder docHolder)
        {
            if (view == null || docHolder == null)
                return;
            AdornmentsHost host = view.GetAdornmentsHost();
            if (host == null)
                return;
            try
            {
                IAdornmentsHolder holder = docHolder.CreateViewHolder(view);
                if (holder != null)
                {
                    host.RegisterHolder(holder);
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Reuses the view's existing host or creates and attaches one, then copies the document's
        /// holders into it, so the view holders are in place before the document host's
        /// AddViewAdornments is called.
        /// </summary>
        internal void SetAdornmentsHost(TextView view)
        {
            if (view == null)
                return;

            try
            {
                AdornmentsHost host = view.GetAdornmentsHost();
                if (host == null)
                {
                    host = new AdornmentsHost(view);
                    view.SetAdornmentsHost(host);
                }
                TextDocument document = view.TextDocument;
                if (document == null)
                    return;
                RegisterTextViewHoldersFromDocument(view, document);
                DocumentAdornmentsHost docHost = document.GetAdornmentsHost();
                if (docHost == null)
                    return;
                docHost.AddViewAdornments(view);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Always attaches a brand-new document host, then registers holders before decorators and
        /// both before the views, because SetAdornmentsHost(TextView) copies only the holders
        /// present at that moment.
        /// </summary>
        internal void SetAdornmentsHost(TextDocument document)
        {
            if (document == null)
                return;
            try
            {
                DocumentAdornmentsHost host = new DocumentAdornmentsHost(document);
                document.SetAdornmentsHost(host);
                RegisterDocumentAdornmentHolders(document, _AdornmentHolderHandlers);
                RegisterAdornmentDecorators(document, _DecoratorManager, _DocumentAdornmentDecoratorHandlers);
                TextView[] views = document.GetTextViews(false);
                foreach (TextView view in views)
                    SetAdornmentsHost(view);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public AdornmentSet DecorateLanguageElement(TextDocument document, LanguageElement element)
        {
            // Without an engine there is no factory or binding manager to give to handlers, so an
            // empty set is returned instead of raising the event.
            if (this.Factory == null || this.BindingManager == null)
                return new AdornmentSet();
            DecorateLanguageElementEventArgs ea = new DecorateLanguageElementEventArgs(document, this.Factory, this.BindingManager, element);
            // Handlers subscribed on EventNexus add their adornments to ea.Adornments, which is
            // returned once the event call returns.
            EventNexus.OnDecorateLanguageElement(this, ea);
            return ea.Adornments;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public AdornmentSet DecorateCodeIssue(TextDocument document, CodeIssue issue)
        {
            // Same engine guard and event pattern as DecorateLanguageElement, here for a code
            // issue.
            if (this.Factory == null || this.BindingManager == null)
                return new AdornmentSet();
            DecorateCodeIssueEventArgs ea = new DecorateCodeIssueEventArgs(document, this.Factory, this.BindingManager, issue);
            EventNexus.OnDecorateCodeIssue(this, ea);
            return ea.Adornments;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public AdornmentSet DecorateEditor(TextDocument document)
        {
            // Same pattern for whole-editor decoration, with no element or issue attached.
            if (this.Factory == null || this.BindingManager == null)
                return new AdornmentSet();
            DecorateEditorEventArgs ea = new DecorateEditorEventArgs(document, this.Factory, this.BindingManager);
            EventNexus.OnDecorateEditor(this, ea);
            return ea.Adornments;
        }

        /// <summary>
        /// The creator is kept for documents set up later and also applied right away to every open
        /// document and, when a holder results, to each of that document's current views.
        /// </summary>
        public void RegisterAdornmentHolderCreator(CreateDocumentAdornmentHolderHandler handler)
        {
            _AdornmentHolderHandlers.Add(handler);
            var documents = GetAllTextDocuments();
            foreach (TextDocument document in documents)
            {
                var holder = RegisterDocumentAdornmentHolder(document, handler);
                if (holder != null)
                {
                    RegisterTextViewHolder(document.GetTextViews(false), holder);
                }
            }
        }

        /// <summary>
        /// Decorators live on the document host only, so unlike holder creators nothing is pushed
        /// to views: the creator is stored and applied to all open documents.
        /// </summary>
        public void RegisterAdornmentDecoratorCreator(CreateAdornmentDecoratorHandler handler)
        {
            _DocumentAdornmentDecoratorHandlers.Add(handler);
            var documents = GetAllTextDocuments();
            foreach(TextDocument document in documents)
            {
                RegisterAdornmentDecorator(document, _DecoratorManager, handler);
            }
        }

        protected internal override string Name
        {
            get { return ExtensionName; }
        }

        /// <summary>
        /// Setting null turns Factory and BindingManager to null and makes Update a no-op.
        /// </summary>
        public IAdornmentsEngine Engine
        {
            get
            {
                return _Engine;
            }
            set
            {
                _Engine = value;
            }
        }
        public AdornmentFactory Factory
        {
            get
            {
                if (Engine == null)
                    return null;
                return Engine.AdornmentFactory;
            }
        }
        public BindingManager BindingManager
        {
            get
            {
                if (Engine == null)
                    return null;
                return Engine.BindingManager;
            }
        }

        /// <summary>
        /// Called from AdornmentsHost whenever a holder changes; ignored while no engine is set.
        /// </summary>
        public void Update(IAdornmentsHolder holder)
        {
            if (Engine == null)
                return;
            Engine.Update(holder);
        }

       

        /// <summary>
        /// When a SynchronizationContext is current, RefreshAll is posted to run later on it, so
        /// this handler returns first; with no context the refresh runs immediately.
        /// </summary>
        private void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            System.Threading.SendOrPostCallback post = delegate
            {
                RefreshAll();
            };
            System.Threading.SynchronizationContext ctx = System.Threading.SynchronizationContext.Current;
            if (ctx != null)
                ctx.Post(post, null);
            else
                post(null);
        }

        /// <summary>
        /// Font and color changes refresh synchronously, unlike option changes.
        /// </summary>
        private void ehAfterFontAndColorPrefsChanged(EventArgs ea)
        {
            RefreshAll();
        }

        /// <summary>
        /// Every decorator of every hosted document is invalidated first, then the manager updates
        /// with the same document list. Documents without a host are skipped, and any exception
        /// ends the pass and is logged.
        /// </summary>
        public void RefreshAll()
        {
            if (_DecoratorManager == null)
                return;

            try
            {
                IEnumerable<TextDocument> docs = GetAllTextDocuments();
                foreach (TextDocument document in docs)
                {
                    DocumentAdornmentsHost host = document.GetAdornmentsHost();
                    if (host != null)
                    {
                        var decorators = host.Decorators;
                        foreach (AdornmentDecorator decorator in decorators)
                        {
                            decorator.Invalidate();
                        }
                    }
                }
                _DecoratorManager.Update(docs);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
    }
}
