/*
 * Keeps CodeRush's text views in step with Visual Studio. It records the IVsTextView objects that
 * Visual Studio registers and wraps them in TextView objects, which the rest of CodeRush reads
 * through this collection. Nothing is hooked until ZenmeRixLoaded fires; its handler then advises
 * a COM sink on the text manager, subscribes to font and command events, starts the
 * TextViewManager and refreshes. When the loader engine registers, the running document table is
 * scanned so views opened earlier get wrappers too. Wrappers are disposed when Visual Studio
 * unregisters their view or when the service is finalized.
 */
using DevExpress.CodeRush.Diagnostics;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using ComUtilities = DevExpress.CodeRush.Win32.ComUtilities;
using HResult = DevExpress.CodeRush.Win32.HResult;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.VSCore;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using ComponentModel = System.ComponentModel;
using IDETextManager = Microsoft.VisualStudio.TextManager.Interop.IVsTextManagerEvents;
using Log = DevExpress.CodeRush.Diagnostics.TextViews.Log;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Enumerating, counting or indexing this service goes over the TextView wrappers in
    /// m_ViewsByIndex, in creation order, not over the raw IVsTextView registrations.
    /// </summary>
    public sealed class TextViewServices : Service, ICollection
    {
        /// <summary>
        /// Advised only after ZenmeRixLoaded and unadvised in FinalizeService; while it is null,
        /// Visual Studio registration events are not received.
        /// </summary>
        TextManagerEventSink m_TextManagerEvents;
        /// <summary>
        /// Raw registrations reported by the text manager sink or found by the running document
        /// scan. It is set back to null whenever it becomes empty, so every reader checks for null
        /// first.
        /// </summary>
        List<IVsTextView> m_VsTextViews;
        /// <summary>
        /// Wrapper lookup keyed by the IVsTextView reference. CreateNewTextView creates it together
        /// with m_ViewsByIndex, and DisposeTextView removes entries from both, so the two always
        /// hold the same views.
        /// </summary>
        Dictionary<IVsTextView, TextView> m_Views;
        /// <summary>
        /// The same wrappers as m_Views, kept as a list so the indexer and the enumerator have a
        /// stable order.
        /// </summary>
        List<TextView> m_ViewsByIndex;
        /// <summary>
        /// Set when the editor font changes and cleared by EditorFontUpdated once EditorFontChanged
        /// has been raised.
        /// </summary>
        bool m_EditorFontChanging;
        /// <summary>
        /// True only between CommandExecuting and CommandExecuted for "Edit.LineDown"; the
        /// ExecutingEditLineDown property can also set it directly.
        /// </summary>
        bool m_ExecutingEditLineDown;

        /// <summary>
        /// Does no work; subscriptions start in InitializeService and the views are filled in
        /// later.
        /// </summary>
        internal TextViewServices()
        {
        }

        #region Public
        /// <summary>
        /// Subscribes to nothing else here; the text manager sink, the command handlers and the
        /// TextViewManager wait for ZenmeRixLoaded.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
            EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
        }

        /// <summary>
        /// Undoes ehZenmeRixLoaded in reverse order: events stop first so no view is added while the
        /// existing views are being disposed.
        /// </summary>
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            // Stopping the sink first means OnRegisterView and OnUnregisterView can no longer
            // change m_VsTextViews while the wrappers are torn down below.
            StopTextManagerEvents();

            EventNexus.InternalEditorFontChanged -= ehInternalEditorFontChanged;
            EventNexus.CommandExecuting -= ehCommandExecuting;
            EventNexus.CommandExecuted -= ehCommandExecuted;

            Manager.TextViewManager.Stop();

            // Runs last, after the TextViewManager has stopped, so each wrapper is disposed while
            // nothing else is creating new ones.
            ClearTextViews();
        }

        protected internal override void LoaderEngineRegistered()
        {
            // Rebuilds the registration list from the running document table, so views that Visual
            // Studio opened before this point are also wrapped.
            AddExistingVsTextViews();
        }

        protected internal override string Name
        {
            get
            {
                return "TextViews";
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Linear scan that matches wrappers by the window handle of their IVsTextView; it returns
        /// the first match, or null when no wrapper exists.
        /// </summary>
        private TextView FindTextViewByHandle(HWND handle)
        {
            if (m_ViewsByIndex == null)
                return null;
            foreach(var view in m_ViewsByIndex)
            {
                IntPtr windowHandle = view.VsTextView.GetWindowHandle();
                if(windowHandle == handle.Handle)
                    return view;
            }
            return null;
        }

        void ehCommandExecuting(CommandExecutingEventArgs ea)
        {
            // Cleared before every command, so a LineDown flag left over from a command that never
            // reported CommandExecuted does not leak into the next one.
            m_ExecutingEditLineDown = false;
            if (ea.CommandName == "Edit.LineDown")
                m_ExecutingEditLineDown = true;
        }

        void ehCommandExecuted(CommandExecutedEventArgs ea)
        {
            m_ExecutingEditLineDown = false;
        }

        void ehInternalEditorFontChanged(EventArgs e)
        {
            // Each existing wrapper is told about the font change first; the flag set below then
            // stays on until EditorFontUpdated is called.
            if (m_ViewsByIndex != null)
                foreach (TextView view in m_ViewsByIndex)
                    view.FontChanged();
            m_EditorFontChanging = true;
            // With no views open, nothing else would call EditorFontUpdated, so it is called here
            // and EditorFontChanged is raised at once.
            if (m_ViewsByIndex == null || m_ViewsByIndex.Count == 0)
                EditorFontUpdated();
        }

        void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // Unsubscribes first so that a repeated ZenmeRixLoaded cannot advise the sink or
            // subscribe the handlers twice.
            EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;

            StartTextManagerEvents();

            EventNexus.InternalEditorFontChanged += ehInternalEditorFontChanged;
            EventNexus.CommandExecuting += ehCommandExecuting;
            EventNexus.CommandExecuted += ehCommandExecuted;

            // The TextViewManager must be running before Refresh and before any later
            // CreateNewTextView call, because that method asks it to build every wrapper.
            Manager.TextViewManager.Start();

            Refresh();
        }

        void StartTextManagerEvents()
        {
            // Guard so a second start does not advise a second sink on the same connection point.
            if (m_TextManagerEvents != null) return;
            m_TextManagerEvents = new TextManagerEventSink(this);
        }

        void StopTextManagerEvents()
        {
            if (m_TextManagerEvents == null) return;
            // Disposing the sink unadvises it from the text manager connection point; the field is
            // cleared so a later start can advise again.
            m_TextManagerEvents.Dispose();
            m_TextManagerEvents = null;
        }

        #region TextManager Events

        /// <summary>
        /// Only records the raw registration; the TextView wrapper is created elsewhere, on demand
        /// through RequestTextView or during the existing-view scan.
        /// </summary>
        private void AddVsTextView(IVsTextView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            // The list is created lazily on the first registration, because removing the last
            // entry resets it to null.
            if (m_VsTextViews == null)
                m_VsTextViews = new List<IVsTextView>();
            else if (m_VsTextViews.Contains(view))
            {
                // A duplicate registration is logged and ignored, so each IVsTextView appears at
                // most once in the list.
                Log.SendErrorWithStackTrace("Attempted to add a registered IVsTextView but it has already been added.");
                return;
            }

            m_VsTextViews.Add(view);
            LogBase<Log>.SendMsg("IVsTextView registered by Visual Studio.");
        }

        private void RemoveVsTextView(IVsTextView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            // Unregistering a view that was never recorded is logged and has no effect, which also
            // covers a list that is already null.
            if (m_VsTextViews == null || !m_VsTextViews.Contains(view))
            {
                Log.SendErrorWithStackTrace("Attempted to remove a registered IVsTextView but it was not found.");
                return;
            }

            m_VsTextViews.Remove(view);
            if (m_VsTextViews.Count == 0)
                m_VsTextViews = null;

            LogBase<Log>.SendMsg("IVsTextView unregistered by Visual Studio.");

            // The wrapper is looked up by reference first and then by window handle; a view that
            // never got a wrapper only loses its registration entry.
            TextView textView = FindTextView(view);
            if (textView == null)
                return;

            DisposeTextView(textView);
        }

        private void AddExistingVsTextViews()
        {
            int viewCount = 0;
            LogBase<Log>.Send("Adding existing IVsTextViews...");
            try
            {
                // Starts from an empty registration list so the scan rebuilds it; wrappers that
                // already exist are kept, and CreateNewTextView returns them instead of making
                // duplicates.
                ClearVsTextViews();

                IEnumRunningDocuments runningDocuments;
                int hr = VisualStudioServices.VsRunningDocumentTable.GetRunningDocumentsEnum(out runningDocuments);
                if (HResult.Failed(hr))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT ({0:hr}) returned from IVsRunningDocumentTable.GetRunningDocumentsEnum().", hr);
                    return;
                }

                // Cookies are fetched in batches of 10. The loop keeps going while a batch comes
                // back full; for example, 23 documents give batches of 10, 10 and 3, and the short
                // batch ends the loop.
                uint fetchSize = 10;
                uint[] cookies = new uint[fetchSize];
                uint fetched;
                do
                {
                    hr = runningDocuments.Next(fetchSize, cookies, out fetched);
                    if (HResult.Failed(hr))
                    {
                        Log.SendErrorWithStackTrace("Bad HRESULT ({0:hr}) returned from IEnumRunningDocuments.Next().", hr);
                        return;
                    }

                    for (int i = 0; i < fetched; i++)
                    {
                        uint flags, locks, editorFlags;
                        string moniker;
                        IVsHierarchy hierarchy;
                        uint itemid;
                        IntPtr docData;
                        // A document whose info cannot be read is logged and skipped, and the scan
                        // goes on with the next cookie.
                        hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo(cookies[i], out flags, out locks, out editorFlags, out moniker, out hierarchy, out itemid, out docData);
                        if (HResult.Failed(hr))
                        {
                            Log.SendErrorWithStackTrace("Bad HRESULT ({1:hr}) returned from IVsRunningDocumentTable.GetDocumentInfo({0:x8}).", cookies[i], hr);
                            continue;
                        }

                        // The IUnknown pointer from GetDocumentInfo is turned into a managed
                        // object and the native reference is released.
                        object docObject = MarshalEx.GetObjectForIUnknownAndRelease(docData); // DocData is an IntPtr pointing to an IUnknown.

                        IVsTextBuffer buffer = GetBufferFromDocData(docObject);
                        if (buffer != null) // Not all documents have buffers, so only continue when they do.
                        {
                            IVsTextView[] views = GetViewsForBuffer(buffer); // there may be more than 1, so we iterate over the enumerator
                            foreach (IVsTextView view in views)
                            {
                                AddVsTextView(view);
                                // Each view found here is both recorded as a registration and
                                // wrapped at once, with the TextViewCreated event raised.
                                CreateNewTextView(view);

                                viewCount++;
                            }

                            LogBase<Log>.SendMsg("Added {0} view{1} for '{2}'", views.Length, views.Length != 1 ? "s" : string.Empty, moniker);
                        }
                    }
                } while (fetched == fetchSize);
            }
            finally
            {
                // Sits in finally so the total is logged even when a failed HRESULT ends the scan
                // early.
                LogBase<Log>.SendMsg("Adding existing IVsTextViews: {0} total.", viewCount);
            }
        }

        private void ClearVsTextViews()
        {
            if (m_VsTextViews == null)
                return;
            m_VsTextViews.Clear();
            m_VsTextViews = null;
        }

        #endregion

        void ClearTextViews()
        {
            LogBase<Log>.Send("Clearing TextViews...");
            if (m_ViewsByIndex == null)
                return;
            // Walks backwards because DisposeTextView removes the view from m_ViewsByIndex; a
            // forward loop would skip the element after each removal.
            for (int i = m_ViewsByIndex.Count - 1; i >= 0; i-- )
                DisposeTextView(m_ViewsByIndex[i]);
        }

        private void DisposeTextView(TextView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            // Document-closing profiling is optional; each phase below opens a task only when
            // profiling is on and ends it right after that phase.
            bool profile = CodeRush.Profiling.NeedProfileDocumentClosing;
            IProfilingTask task = null;
            if (profile)
                task = CodeRush.Profiling.Task("Document  closing - getting VsTextView");

            IVsTextView textView = view.VsTextView;

            if (task != null)
                task.End();
            task = null;

            if (profile)
                task = CodeRush.Profiling.Task("Document  closing - removing view");

            // The view is removed from both lookups before it is disposed, so code that runs
            // during disposal can no longer find it through FindTextView or the indexer.
            m_ViewsByIndex.Remove(view);
            m_Views.Remove(textView);

            if (task != null)
                task.End();
            task = null;

            // The hash of the IVsTextView is logged, the same value CreateNewTextView logs, so
            // creation and disposal entries can be paired.
            LogBase<Log>.SendMsg("TextView for IVsTextView ({0:x8}) disposed.", textView.GetHashCode());

            if (profile)
                task = CodeRush.Profiling.Task("Document  closing - disposing view");

            // A view that is already disposing or disposed is only removed from the lookups and is
            // not disposed a second time.
            if (!view.IsDisposing && !view.IsDisposed)
                view.Dispose();

            if (task != null)
                task.End();
            task = null;
        }

        /// <summary>
        /// Document data may be a text buffer itself or an IVsTextBufferProvider that hands one
        /// out. Anything else, or a provider whose GetTextBuffer fails, gives null.
        /// </summary>
        private IVsTextBuffer GetBufferFromDocData(object docData)
        {
            if (docData == null)
                return null;

            IVsTextBuffer textBuffer = docData as IVsTextBuffer;
            if (textBuffer == null)
            {
                IVsTextBufferProvider textBufferProvider = docData as IVsTextBufferProvider;
                IVsTextLines textLines;
                if (textBufferProvider != null && HResult.Succeeded(textBufferProvider.GetTextBuffer(out textLines)))
                    textBuffer = textLines;
            }
            return textBuffer;
        }

        /// <summary>
        /// Each failure path returns an empty array rather than null, so callers can loop over the
        /// result without a check.
        /// </summary>
        private IVsTextView[] GetViewsForBuffer(IVsTextBuffer buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            // there may be more than 1, so we get an enumerator
            IVsEnumTextViews enumerator;
            int hr = VisualStudioServices.VsTextManager.EnumViews(buffer, out enumerator);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Error returned while requesting a text view enumerator for a text buffer: 0x{0:x8}", hr);
                return new IVsTextView[0];
            }

            // how many views do we have to query for?
            uint numViews = 0;
            hr = enumerator.GetCount(ref numViews);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Error returned while requesting the number of text views for a text buffer: 0x{0:x8}", hr);
                return new IVsTextView[0];
            }

            // populate the array of text views from the enumerator
            IVsTextView[] textViews = new IVsTextView[numViews];
            uint pcdwFetched = 0;
            hr = enumerator.Next(numViews, textViews, ref pcdwFetched);
            if (HResult.Failed(hr))
            {
                Log.SendErrorWithStackTrace("Error returned while enumerating text views for a text buffer: 0x{0:x8}", hr);
                return new IVsTextView[0];
            }

            return textViews;
        }
        #endregion

        #region Internal
        /// <summary>
        /// Does nothing unless a font change is pending, so EditorFontChanged is raised once per
        /// change however many times this is called.
        /// </summary>
        internal void EditorFontUpdated()
        {
            if (!m_EditorFontChanging)
                return;
            EventNexus.OnEditorFontChanged(EventArgs.Empty);
            m_EditorFontChanging = false;
        }

        /// <summary>
        /// Scans every wrapper and keeps those whose Buffer is the very same buffer reference,
        /// since == on interface types compares references. The result is empty, not null, when
        /// nothing matches.
        /// </summary>
        internal TextView[] GetTextViewsForBuffer(IVsTextLines buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            List<TextView> result = new List<TextView>();
            foreach (TextView view in this)
            {
                if (view.Buffer == buffer)
                    result.Add(view);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns null when the view is null or no wrappers exist yet. Otherwise it tries the
        /// dictionary first and, when the given reference is not a key, matches wrappers by window
        /// handle.
        /// </summary>
        internal TextView FindTextView(IVsTextView view)
        {
            if (view == null)
                return null;
            if (m_Views == null)
                return null;

            TextView result;
            if (m_Views.TryGetValue(view, out result))
                return result;

            IntPtr hwnd = view.GetWindowHandle();
            result = FindTextViewByHandle((HWND)hwnd);
            if (result != null)
                return result;
            return null;
        }

        internal bool ExecutingEditLineDown
        {
            get { return m_ExecutingEditLineDown; }
            set { m_ExecutingEditLineDown = value; }
        }

        #endregion

        #region IEditorOperationsFactory
        IEditorOperationsFactory _EditorOperationsFactory;
        /// <summary>
        /// A null factory is ignored, so the last non-null factory registered stays in use.
        /// </summary>
        public void RegisterEditorOperationsFactory(IEditorOperationsFactory factory)
        {
            if (factory != null)
                _EditorOperationsFactory = factory;
        }

        /// <summary>
        /// Gives null until a factory has been registered or when no view is passed.
        /// </summary>
        public IEditorOperations GetEditorOperations(TextView view)
        {
            if ((_EditorOperationsFactory == null) || (view == null))
                return null;
            return _EditorOperationsFactory.GetEditorOperations(view);
        }
        #endregion

        #region Obsolete
        [Obsolete("TextViewServices.FromHandle is not supported!")]
        public TextView FromHandle(HWND handle)
        {
            return FindTextViewByHandle(handle);
        }

        /// <summary>
        /// Finds the VsTextView with the specified window handle.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        public IVsTextView FindByHandle(HWND handle)
        {
            if (m_VsTextViews == null)
                return null;
            foreach (IVsTextView vsTextView in m_VsTextViews)
                if ((IntPtr)vsTextView.GetWindowHandle() == handle.Handle)
                    return vsTextView;
            return null;
        }

        #endregion

        #region Accessing views
        /// <summary>
        /// Tries to acquire the view of the active document.
        /// </summary>
        /// <param name="throwOnError">If the throwOnError is true will throw an exception if the method is unable to retrieve any views.</param>
        /// <returns>A TextView array for active document or null (throws exception if an error occurs and the throwOnError param is true).</returns>
        public TextView[] Get(bool throwOnError)
        {
            return Get(CodeRush.Documents.ActiveTextDocument, throwOnError);
        }

        /// <summary>
        /// Tries to acquire the view of the specified document.  The view may not be active.
        /// </summary>
        /// <param name="document">The document whose view we try to acquire</param>
        /// <param name="throwOnError">If the throwOnError is true will throw an exception if the method is unable to retrieve any views.</param>
        /// <returns>A TextView array for the specified document or null (throws exception if an error occurs and the throwOnError param is true).</returns>
        public TextView[] Get(TextDocument document, bool throwOnError)
        {
            // A null document yields null instead of an empty array; otherwise the document itself
            // collects its views.
            if (document == null)
                return null;
            return document.GetTextViews(throwOnError);
        }

        /// <summary>
        /// Tries to acquire the view of the active document.
        /// </summary>
        public TextView[] Get()
        {
            return Get(CodeRush.Documents.ActiveTextDocument, false);
        }

        /// <summary>
        /// Tries to acquire the views of the specified document.  The views may not be active.
        /// </summary>
        public TextView[] Get(TextDocument document)
        {
            return Get(document, false);
        }

        #endregion

        #region ViewPosition
        /// <summary>
        /// A null position gives null; otherwise the position restores itself and returns the view
        /// it applies to.
        /// </summary>
        public TextView RestorePosition(ViewPosition viewPosition)
        {
            if (viewPosition != null)
                return viewPosition.Restore();
            return null;
        }

        /// <summary>
        /// A null view means the active view, and the result is null only when there is no active
        /// view either.
        /// </summary>
        public ViewPosition SavePosition(TextView textView)
        {
            if (textView == null)
                textView = Active;
            if (textView == null)
                return null;
            return textView.GetPosition();
        }

        public ViewPosition SavePosition()
        {
            return SavePosition(null);
        }
        #endregion

        #region Renaming enlightenment
        /// <summary>
        /// A null view is ignored.
        /// </summary>
        public void Focus(TextView textView)
        {
            if (textView != null)
                textView.SetFocus();
        }
        #endregion

        #region GDI
        /// <summary>Adds a handler for the GdiPaint event to all IVsTextViews.</summary>
        public void GdiPaint(EditorPaintEventHandler editorPaintEventHandler)
        {
            CodeRush.Documents.GdiPaintOnTextViews(editorPaintEventHandler);
        }
        #endregion

        #region Refresh
        public void Refresh()
        {
            CodeRush.Documents.RefreshTextViews();
        }
        #endregion

        #region Adornments
        /// <summary>
        /// Each new wrapper is handed to the adornments service as its host right after it joins
        /// the lookups.
        /// </summary>
        void SetTextViewAdornments(TextView view)
        {
            if (view == null)
                return;
            CodeRush.Adornments.SetAdornmentsHost(view);
        }
        #endregion

        #region Creation
        /// <summary>
        /// Reuses a wrapper found by reference or window handle, so asking twice for the same
        /// window does not create two TextViews.
        /// </summary>
        public TextView RequestTextView(IVsTextView view)
        {
            TextView existing = FindTextView(view);
            if (existing != null)
                return existing;
            return CreateNewTextView(view);
        }

        public TextView CreateNewTextView(IVsTextView view)
        {
            return CreateNewTextView(view, true/*generateEvent*/);
        }

        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        public TextView CreateNewTextView(IVsTextView view, bool generateEvent)
        {
            // Both lookups are created together on the first wrapper; this class does not set them
            // back to null afterwards.
            if (m_Views == null)
            {
                m_Views = new Dictionary<IVsTextView, TextView>();
                m_ViewsByIndex = new List<TextView>();
            }
            else if (m_Views.ContainsKey(view))
            {
                // A duplicate request is logged and gets the existing wrapper, and no
                // TextViewCreated event is raised.
                Log.SendErrorWithStackTrace("Attempt made to create a TextView that already exists.");
                return m_Views[view];
            }

            TextView textView = Manager.TextViewManager.CreateTextView(view) as TextView;
            // When the TextViewManager returns nothing that is a TextView, null is returned and
            // neither lookup changes.
            if (textView == null)
                return textView;

            m_ViewsByIndex.Add(textView);
            m_Views.Add(view, textView);

            SetTextViewAdornments(textView);

            // The event fires only after the view is in both lookups and has its adornments host,
            // so handlers can already find it through this service.
            if (generateEvent)
                EventNexus.OnTextViewCreated(textView);

            LogBase<Log>.SendMsg("TextView for IVsTextView ({0:x8}) created.", view.GetHashCode());
            return textView;
        }

        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        public void EnableSubClasses()
        {
            if (m_ViewsByIndex == null)
                return;

            // Only views that implement IGdiTextView and are not disposed or disposing are
            // switched; DisableSubClasses below applies the same filter.
            foreach (TextView textView in m_ViewsByIndex)
            {
                IGdiTextView gdiTextView = textView as IGdiTextView;
                if (gdiTextView != null && !textView.IsDisposed && !textView.IsDisposing)
                    gdiTextView.EnableSubClass();
            }
        }

        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        public void DisableSubClasses()
        {
            if (m_ViewsByIndex == null)
                return;

            foreach (TextView textView in m_ViewsByIndex)
            {
                IGdiTextView gdiTextView = textView as IGdiTextView;
                if (gdiTextView != null && !textView.IsDisposed && !textView.IsDisposing)
                    gdiTextView.DisableSubClass();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the CodeRush Text View for the active document.
        /// </summary>
        public TextView Active
        {
            get
            {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                if (document == null)
                    return null;

                IVsTextBuffer textDocument = document.VsTextBuffer;
                if (textDocument == null)
                    return null;

                IVsTextView view;
                // Passing 0 asks for the buffer's active view even when it does not hold focus.
                int hr = VisualStudioServices.VsTextManager.GetActiveView(0, textDocument, out view);

                // When GetActiveView fails, the view is taken from the active document window
                // frame instead; an exception there is logged and leaves the property to return
                // null when no view was obtained.
                if (HResult.Failed(hr))
                {
                    // Virtual View Staff do not work with GetActiveView
                    try
                    {
                        IVsWindowFrame frame = CodeRush.Windows.ActiveDocumentFrame;
                        if (frame == null)
                            return null;
                        view = VsShellUtilities.GetTextView(frame);
                    }
                    catch (Exception error)
                    {
                        LogBase<Log>.SendException(error);
                    }
                }

                if (view == null)
                    return null;
                // Reading Active can create and register a wrapper, raising TextViewCreated, when
                // the active view has none yet.
                return RequestTextView(view);
            }
        }

        public bool ImeCompositionActive
        {
            get { return Manager.TextViewManager.ImeCompositionActive; }
        }

        public int LineHeight
        {
            get
            {
                TextView textView = Active;
                // Reports 0 when there is no active view.
                return textView == null ? 0 : textView.LineHeight;
            }
        }
        #endregion

        #region TextViewManager
        private class TextManagerEventSink : DisposableObject, IDETextManager
        {
            private TextViewServices m_Services;
            private IComConnectionPoint m_TextManagerConnectionPoint;

            /// <summary>
            /// The sink advises itself as soon as it is built; when no connection point is found it
            /// receives no events, and disposing it is harmless.
            /// </summary>
            public TextManagerEventSink(TextViewServices services)
            {
                this.m_Services = services;

                m_TextManagerConnectionPoint = ComUtilities.GetConnectionPoint<IDETextManager>(VisualStudioServices.VsTextManager);
                if (m_TextManagerConnectionPoint != null)
					m_TextManagerConnectionPoint.Advise(this);
            }

            protected override void Dispose(bool disposing)
            {
                // The connection point is unadvised only on explicit disposal, not from
                // finalization.
                if (!disposing)
                    return;

                if (m_TextManagerConnectionPoint != null)
                {
                    m_TextManagerConnectionPoint.Unadvise();
                    m_TextManagerConnectionPoint = null;
                }
            }

            #region IVsTextManagerEvents Members

            void IDETextManager.OnRegisterView(IVsTextView pView)
            {
                // Null registrations are logged as warnings and dropped, so AddVsTextView's null
                // check is never reached from here.
                if (pView == null)
                {
                    Log.SendWarning("Visual Studio is attempting to register a null text view.");
                    return;
                }
                m_Services.AddVsTextView(pView);
            }

            void IDETextManager.OnUnregisterView(IVsTextView pView)
            {
                if (pView == null)
                {
                    Log.SendWarning("Visual Studio is attempting to unregister a null text view.");
                    return;
                }
                m_Services.RemoveVsTextView(pView);
            }

            /// <summary>
            /// Marker types and preference changes are not used, so these handlers are left empty.
            /// </summary>
            void IDETextManager.OnRegisterMarkerType(int iMarkerType)
            {
            }

            void IDETextManager.OnUserPreferencesChanged(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs)
            {
            }

            #endregion
        }
        #endregion

        #region ICollection Members
        /// <summary>
        /// Gets the TextView at the specified index.
        /// </summary>
        public TextView this[int index]
        {
            get
            {
                // With no wrappers yet the same exception type is thrown as for an index out of
                // range in the list.
                if (m_ViewsByIndex == null)
                    throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");
                return m_ViewsByIndex[index];
            }
        }

        [Obsolete("this[HWND handle] is not supported!")]
        public TextView this [HWND handle]
        {
            get { return FromHandle(handle); }
        }

        /// <summary>
        /// Gets a value indicating whether access to the Core.Views instance is synchronized (thread safe).
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get
            {
                if (m_ViewsByIndex == null)
                    return false;
                return ((ICollection)m_ViewsByIndex).IsSynchronized;
            }
        }

        /// <summary>
        /// Gets the number of TextViews currently open in the Core.Views collection.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_ViewsByIndex == null)
                    return 0;
                return m_ViewsByIndex.Count;
            }
        }

        /// <summary>
        /// Copies the elements of the Core.Views to an Array, starting at a particular Array index.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (m_ViewsByIndex == null)
                return;
            ((ICollection)m_ViewsByIndex).CopyTo(array, index);
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the Core.Views.
        /// </summary>
        object ICollection.SyncRoot
        {
            get
            {
                // Gives null while no wrappers exist, so callers cannot lock on it before the
                // first view is created.
                if (m_ViewsByIndex == null)
                    return null;
                return ((ICollection)m_ViewsByIndex).SyncRoot;
            }
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the Core.Views.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Returns an enumerator over a fresh empty list when no wrappers exist. Otherwise it
            // enumerates the live list, and creating or disposing a view during the loop makes the
            // List enumerator throw InvalidOperationException.
            if (m_ViewsByIndex == null)
                return new List<TextView>().GetEnumerator();
            return m_ViewsByIndex.GetEnumerator();
        }
        #endregion
    }
}
