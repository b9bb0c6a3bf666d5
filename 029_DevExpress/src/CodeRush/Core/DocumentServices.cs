/*
 * Keeps CodeRush's view of which Visual Studio documents are open, and answers queries about the
 * active one. Open documents live in two tables, both keyed by full path without regard to case.
 * The main table is filled from DTE open and close events, and from a rescan at startup. The
 * second table holds documents that a scan finds in a window but that the main table does not
 * contain. InitializeService subscribes the event handlers and seeds the main table.
 * FinalizeService unsubscribes them, then disposes every wrapper. The active document is looked up
 * again on each read from the active window frame's path. Text for a path is read from the editor
 * or DTE first, then from the running document table, and finally from disk. A begin/end counter
 * tracks nested formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Diagnostics.Documents;
using DevExpress.ZenmeRix.Interop;
using System.Security;
using EnvDTE;
using System.Security.Permissions;
using System.IO;
using System.Text;
using DevExpress.ZenmeRix.Collections;
using DevExpress.ZenmeRix.Threading;
using System.Threading;
using DevExpress.ZenmeRix.TextBuffers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using DevExpress.CodeRush.VisualStudio.Utils;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Enumeration goes over the values of the main table only, so `foreach` over the service never
    /// yields entries held only in the VS-opened table.
    /// </summary>
    public sealed class DocumentServices : Service, IDocumentServices, IEnumerable
    {
        /// <summary>
        /// Main table, keyed by the EnvDTE full name with a current-culture, case-insensitive
        /// comparer, so "C:\A.cs" and "c:\a.cs" are one entry. It is created lazily by the
        /// Documents property and set to null in FinalizeService.
        /// </summary>
        private IDictionary<string, Document> _Documents;
        /// <summary>
        /// The wrapper recorded by the last SetLastActive call. It can differ from Active, which is
        /// re-read from the focused window frame on every access. ParseActive uses this field, not
        /// Active.
        /// </summary>
        private Document _LastActive;
        private string _ActiveLanguage;
        private string _ActiveFileExt;
        /// <summary>
        /// Nesting depth of BeginFormat/EndFormat pairs. Formatting reports true while it is above
        /// zero.
        /// </summary>
        private int _FormatCount;
        /// <summary>
        /// Documents with a window that HashOpenedDocuments found missing from the main table.
        /// AddDocument removes the entry for a path when it takes that path over, and the whole
        /// table is cleared before a solution closes.
        /// </summary>
        private IDictionary<string, Document> _VSOpenedDocuments;
        /// <summary>
        /// Full name of _LastActive, or empty when there is none. It is rewritten by SetLastActive,
        /// ClearLastActive and renames, so ActiveFileName follows them.
        /// </summary>
        private string _LastActiveFileName = "";
        private ICollapsibleRegionsProvider _CollapsibleRegionsProvider;
        internal DocumentServices() {}

        /// <summary>
        /// Parser registration and event subscription come before the rescan, so opens after this
        /// point reach the handlers. RefreshDocuments then picks up files that were already open.
        /// Active is read last because it looks the frame's path up in the freshly filled table.
        /// </summary>
        protected override internal void InitializeService(InitializeCause cause)
        {
            #region Trace
            LogBase<Log>.Send("Document services");
            #endregion
            ParserServices.RegisterDocumentServices(this);
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
            EventNexus.InternalDocumentClosing += new DocumentHandler(ehInternalDocumentClosing);
            EventNexus.InternalDocumentOpened += new DocumentHandler(ehInternalDocumentOpened);
            EventNexus.InternalDocumentOpening += new DocumentOpeningHandler(ehInternalDocumentOpening);
            EventNexus.InternalDocumentSaved += new DocumentHandler(ehInternalDocumentSaved);
            EventNexus.DocumentRenamed += new DocumentRenamedEventHandler(ehDocumentRenamed);
            EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
            EventNexus.SolutionOpened += new DefaultHandler(ehSolutionOpened);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(ehBeforeSolutionClosing);
            RefreshDocuments();
            SetLastActive(Active);
        }
        /// <summary>
        /// Handlers are removed before the tables are emptied, so a late open or close event cannot
        /// touch a table while it is being disposed. Parser registration is dropped only after the
        /// documents are disposed.
        /// </summary>
        protected override internal void FinalizeService(FinalizeCause cause)
        {
            EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
            EventNexus.InternalDocumentClosing -= new DocumentHandler(ehInternalDocumentClosing);
            EventNexus.InternalDocumentOpened -= new DocumentHandler(ehInternalDocumentOpened);
            EventNexus.InternalDocumentOpening -= new DocumentOpeningHandler(ehInternalDocumentOpening);
            EventNexus.InternalDocumentSaved -= new DocumentHandler(ehInternalDocumentSaved);
            EventNexus.DocumentRenamed -= new DocumentRenamedEventHandler(ehDocumentRenamed);
            EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
            EventNexus.SolutionOpened -= new DefaultHandler(ehSolutionOpened);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(ehBeforeSolutionClosing);

            ClearDocuments();
            ClearVSOpenedDocuments();
            // Later reads still work, because the Documents and VSOpenedDocuments properties
            // recreate empty tables on demand.
            _Documents = null;
            _VSOpenedDocuments = null;

            ParserServices.UnregisterDocumentServices();
            LogBase<Log>.SendMsg("Documents service finalized.");
        }

        protected override internal string Name
        {
            get { return "Documents"; }
        }

        private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
        }

        /// <summary>
        /// Handles only the two VS format commands and returns at once for any other command name.
        /// CodeRush formatting runs inside a named compound action. If it changed text, VS's own
        /// command is cancelled; otherwise VS formats as usual.
        /// </summary>
        private void ehCommandExecuting(CommandExecutingEventArgs ea)
        {
            switch (ea.CommandName)
            {
                case "Edit.FormatSelection":
                case "Edit.FormatDocument":
                    break;
                default:
                    return;
            }
            // We have a format request from VS.
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;

            ITextBuffer textBuffer = textDocument == null ? null : textDocument;
            if (textBuffer == null)
                return;

            // For HTML and Razor files on Visual Studio versions later than VS2012, the handler
            // returns before formatting, leaving the command entirely to VS.
            if ((textDocument.FileNode as SourceFile).IsHtmlFile() ||
                (textDocument.FileNode as SourceFile).IsRazorFile())
            {
                if (CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2012))
                    return;
            }

            // This becomes true only when the formatter returns a non-empty range. It then decides
            // both whether the compound action is kept and whether the default command is
            // cancelled.
            bool formatted = false;
            ICompoundAction compoundAction = null;
            try
            {
                if (ea.CommandName == "Edit.FormatSelection")
                {
                    compoundAction = textBuffer.NewCompoundAction("AutoIndent");
                    formatted = textDocument.FormatSelection() != SourceRange.Empty;
                }
                else if (ea.CommandName == "Edit.FormatDocument")
                {
                    compoundAction = textBuffer.NewCompoundAction("Formatting the document");
                    formatted = textDocument.Format() != SourceRange.Empty;
                }
            }
            finally
            {
                // This runs even if formatting throws. The action is closed only when text
                // changed, and aborted otherwise, so an exception or an empty result leaves no
                // open compound action. After an exception, formatted is still false.
                if (compoundAction != null)
                {
                    if (formatted)
                        compoundAction.Close();
                    else
                        compoundAction.Abort();
                }
            }
            ea.CancelDefault = formatted;
        }

        /// <summary>
        /// The closing document is removed from both tables. Each call returns early when its table
        /// lacks the path, so a document tracked in only one table is closed once.
        /// </summary>
        private void ehInternalDocumentClosing(EnvDTE.Document document)
        {
            HandleDocumentClosing(VSOpenedDocuments, document);
            HandleDocumentClosing(Documents, document);
        }

        /// <summary>
        /// An existing wrapper is reused when the path is already tracked, so AddDocument is not
        /// asked to add a second entry under one key. DocumentOpened is raised only for documents
        /// with a project, but the wrapper stays in the table either way.
        /// </summary>
        private void ehInternalDocumentOpened(EnvDTE.Document document)
        {
            Document result = Find(document);
            if (result == null)
                result = AddDocument(document);
            if (result.Project == null)
                return;

            EventNexus.OnDocumentOpened( result );
        }

        private void ehInternalDocumentOpening(string documentPath, bool readOnly)
        {
            EventNexus.OnDocumentOpening(documentPath, readOnly);
        }

        /// <summary>
        /// Save events for paths not in the main table raise no notification.
        /// </summary>
        private void ehInternalDocumentSaved(EnvDTE.Document document)
        {
            Document doc = Find( document );
            if (doc != null)
                EventNexus.OnDocumentSaved(doc);
        }

        /// <summary>
        /// The same wrapper object is moved from the old key to the new one. ActiveFileName is then
        /// re-read from _LastActive. A rename of an untracked path is logged and ignored.
        /// </summary>
        private void ehDocumentRenamed(DocumentRenamedEventArgs e)
        {
            if (!Documents.ContainsKey(e.OldName))
            {
                LogBase<Log>.SendWarning("A file was renamed that CodeRush does not know about: {0} to {1}.", e.OldName, e.NewName);
                return;
            }
            Document doc = Documents[e.OldName];
            Documents.Remove(e.OldName);
            Documents.Add(e.NewName, doc);
            SetActiveFileName();
        }

        private void ehSolutionOpened()
        {
            // The scan is wrapped as a callback, so it can either be posted or run inline.
            SendOrPostCallback toSend = (state) => HashOpenedDocuments();

            // When there is a synchronization context, the scan is posted and runs after the
            // solution-opened notification has returned. Without one, it runs immediately on this
            // thread.
            SynchronizationContext currentSynchronizationContext = SynchronizationContext.Current;
            if (currentSynchronizationContext != null)
            {
                currentSynchronizationContext.Post(toSend, null);
                return;
            }

            toSend(null);
        }

        /// <summary>
        /// Wrappers in the VS-opened table are disposed before the solution goes away. The main
        /// table is left to the per-document closing events.
        /// </summary>
        private void ehBeforeSolutionClosing()
        {
            ClearVSOpenedDocuments();
        }

        /// <summary>
        /// The steps run in a fixed order: look up the path, unlock views, raise DocumentClosing,
        /// remove the entry, then dispose. Listeners therefore receive a wrapper that is still in
        /// the table and not yet disposed. When profiling of document closing is on, each step runs
        /// inside its own profiling task.
        /// </summary>
        private void HandleDocumentClosing(IDictionary<string, Document> hashtable, EnvDTE.Document document)
        {
            // A null document is rejected with an exception rather than ignored.
            if (document == null)
                throw new ArgumentNullException("document");
            bool needProfileDocumentClosing = CodeRush.Profiling.NeedProfileDocumentClosing;
            IProfilingTask task = null;

            if (needProfileDocumentClosing)
                task = CodeRush.Profiling.Task("Document  closing - getting Document");

            // The DTE full name is the key used by AddDocument and HashOpenedDocuments, so the
            // lookup matches how entries were stored.
            string fileName = document.FullName;
            if (!hashtable.ContainsKey(fileName))
                return;
            Document doc = hashtable[fileName];
            if (task != null)
                task.End();
            task = null;

            if (needProfileDocumentClosing)
                task = CodeRush.Profiling.Task("Document  closing - locking views");
            // Only text documents have views. LockViews(false) is called before listeners are told
            // about the closing.
            if (doc is TextDocument)
                ((TextDocument)doc).LockViews(false);
            if (task != null)
                task.End();
            task = null;

            if (needProfileDocumentClosing)
                task = CodeRush.Profiling.Task("Document  closing - OnDocumentClosing");
            EventNexus.OnDocumentClosing(doc);
            if (task != null)
                task.End();
            task = null;
            // Removal happens after the event, so a handler that calls Find during DocumentClosing
            // still gets the wrapper.
            hashtable.Remove(fileName);
            LogBase<Log>.SendMsg("Document removed: {0}", fileName);

            if (needProfileDocumentClosing)
                task = CodeRush.Profiling.Task("Document  closing - disposing document");
            doc.Dispose();
            if (task != null)
                task.End();
            task = null;
        }

        /// <summary>
        /// This attribute lets the catch below receive corrupted-state exceptions raised while
        /// walking DTE documents, which the runtime would otherwise not deliver to managed catch
        /// blocks. Any failure is logged, and the table keeps whatever entries were added before
        /// it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void HashOpenedDocuments() /*with ProcessCorruptedState exception handling*/
        {
            try
            {
                // The table is rebuilt from scratch on each scan, so documents that have since
                // closed drop out.
                VSOpenedDocuments.Clear();
                // Only documents with an active window count. Only those Find cannot locate in the
                // main table are wrapped here, so after a scan a path sits in at most one of the
                // two tables.
                foreach (EnvDTE.Document document in CodeRush.ApplicationObject.Documents)
                    if (document.ActiveWindow != null)
                    {
                        Document result = Find(document);
                        if (result == null)
                        {
                            result = Document.NewDocument(document);
                            VSOpenedDocuments.Add(document.FullName, result);
                        }
                    }
            }
            catch (Exception exception)
            {
                LogBase<Log>.SendException(exception);
            }
        }

        /// <summary>
        /// Moves a path into the main table under a freshly created wrapper, dropping any VS-opened
        /// entry for it first. Adding a path already present in the main table is not guarded here,
        /// so callers check Find beforehand. The `as` cast hands a null adornment host to
        /// SetAdornmentsHost for non-text documents.
        /// </summary>
        internal Document AddDocument(EnvDTE.Document document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            string documentFullName = document.FullName;

            if (VSOpenedDocuments.ContainsKey(document.FullName))
                VSOpenedDocuments.Remove(documentFullName);

            Document result = Document.NewDocument(document);
            Documents.Add(documentFullName, result);
            CodeRush.Adornments.SetAdornmentsHost(result as TextDocument);
            LogBase<Log>.SendMsg("Document added: {0}", documentFullName);
            return result;
        }

        /// <summary>
        /// Each non-null wrapper is disposed before the table is cleared, so no disposed objects
        /// remain reachable through it. ClearVSOpenedDocuments does the same for the second table.
        /// </summary>
        private void ClearDocuments()
        {
            foreach (KeyValuePair<string, Document> entry in Documents)
            {
                Document document = entry.Value;
                if (document != null)
                    document.Dispose();
            }
            Documents.Clear();
        }

        private void ClearVSOpenedDocuments()
        {
            foreach (KeyValuePair<string, Document> entry in VSOpenedDocuments)
            {
                Document document = entry.Value;
                if (document != null)
                    document.Dispose();
            }
            VSOpenedDocuments.Clear();
        }

        /// <summary>
        /// Rebuilds the main table from DTE documents that have an active window. Existing wrappers
        /// are disposed first, so calling this twice does not try to add paths that are already
        /// present.
        /// </summary>
        private void RefreshDocuments()
        {
            if (Documents.Count > 0)
                ClearDocuments();
            foreach (EnvDTE.Document document in CodeRush.ApplicationObject.Documents)
                if (document.ActiveWindow != null)
                    AddDocument(document);
        }

        #region IDocumentServices Implementation

        /// <summary>
        /// The table is created on first use. Reads after FinalizeService has nulled the field
        /// therefore get a new empty table instead of a NullReferenceException.
        /// </summary>
        private IDictionary<string, Document> Documents
        {
            get
            {
                if (_Documents == null)
                    _Documents = DictionaryFactory.CreateAdaptive<string, Document>(StringComparer.CurrentCultureIgnoreCase);
                return _Documents;
            }
        }
        private IDictionary<string, Document> VSOpenedDocuments
        {
            get
            {
                if (_VSOpenedDocuments == null)
                    _VSOpenedDocuments = DictionaryFactory.CreateAdaptive<string, Document>(StringComparer.CurrentCultureIgnoreCase);
                return _VSOpenedDocuments;
            }
        }
        /// <summary>
        /// Calls must be paired with EndFormat. Nesting is allowed: two Begin calls and one End
        /// call leave Formatting true.
        /// </summary>
        internal void BeginFormat()
        {
            _FormatCount++;
        }
        /// <summary>
        /// An End call at zero is logged and ignored, so the count never goes negative.
        /// </summary>
        internal void EndFormat()
        {
            if (_FormatCount == 0)
            {
                LogBase<Log>.SendError("Unbalanced calls to DocumentServices.BeginFormat() and DocumentServices.EndFormat()");
                return;
            }
            _FormatCount--;
        }
        internal Document Find( EnvDTE.Document document )
        {
            return Find(document.FullName); 
        }
        /// <summary>
        /// The lookup is case-insensitive through the table's comparer. An unknown path returns
        /// null rather than throwing.
        /// </summary>
        public Document Find( string documentPath )
        {
            Document result;
            if (Documents.TryGetValue(documentPath, out result))
                return result;
            return null;
        }
        /// <summary>
        /// Goes through the DTE text document's parent. It returns null if the parent is not an
        /// EnvDTE.Document, or if the tracked wrapper for that path is not a TextDocument.
        /// </summary>
        public TextDocument Find( EnvDTE.TextDocument textDoc )
        {
            EnvDTE.Document document = textDoc.Parent as EnvDTE.Document;
            if (document == null)
                return null;
            Document docTemp = Find(document.FullName);
            return (TextDocument) (docTemp is TextDocument ? docTemp : null);
        }
        internal Document Find(IVsTextBuffer buffer)
        {
            return FindTextDocument(buffer);
        }
        /// <summary>
        /// A linear scan that compares each text document's VS buffer by reference, so the cost
        /// grows with the number of open documents. Entries without a buffer are logged and
        /// skipped. When nothing matches and logging is on, the buffer's file name and language
        /// service ID are logged before returning null.
        /// </summary>
        internal TextDocument FindTextDocument(IVsTextBuffer buffer)
        {
            if (buffer == null)
                return null;
            foreach (KeyValuePair<string, Document> docEntry in Documents)
            {
                TextDocument textDoc = docEntry.Value as TextDocument;
                if (textDoc == null)
                    LogBase<Log>.SendStackTrace("Entry in documents hashtable does not have document set.");
                else
                {
                    if (!textDoc.HasBuffer)
                        LogBase<Log>.SendStackTrace("Document {0} has no text buffer.", textDoc.Name);
                    if (textDoc.HasBuffer && textDoc.VsTextBuffer == buffer)
                        return textDoc;
                }
            }
            if (LogBase<Log>.LogObject.Enabled)	// Eliminates performance hit in retail bits
            {
                string vsTextDocumentFileName = CodeRush.Adornments.Engine.GetVSTextDocumentFileName(buffer);
                LogBase<Log>.SendStackTrace(String.Format("Document for given buffer was not found in documents table: '{0}'", vsTextDocumentFileName));

                Guid serviceGUID;
                buffer.GetLanguageServiceID(out serviceGUID);
                // The "B" format writes the GUID in braces, for example
                // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
                LogBase<Log>.SendMsg("Buffer language service ID: {0}", serviceGUID.ToString("B"));
            }
            return null;
        }

        internal TextDocument FindTextDocument(EnvDTE.TextDocument textDocument)
        {
            return Find(textDocument);
        }
        private void ClearActiveFileName()
        {
            _LastActiveFileName = string.Empty;
        }
        private void SetActiveFileName()
        {
            SetActiveFileName(_LastActive);
        }
        private void SetActiveFileName(Document doc)
        {
            if (doc == null)
            {
                ClearActiveFileName();
                return;
            }
            _LastActiveFileName = doc.FullName;
        }
        internal void ClearLastActive()
        {
            _LastActive = null;
            ClearActiveFileName();
        }
        /// <summary>
        /// Stores the given wrapper and refreshes ActiveFileName. A null argument clears both, just
        /// as ClearLastActive does.
        /// </summary>
        internal void SetLastActive(Document document)
        {
            _LastActive = document;
            SetActiveFileName();
        }
        /// <summary>
        /// The DTE document is looked up first. An untracked document therefore sets _LastActive to
        /// null and ActiveFileName to empty.
        /// </summary>
        internal void SetLastActive(EnvDTE.Document document)
        {
            _LastActive = Find(document);
            SetActiveFileName();
        }
        internal void SetActiveLanguage(string aActiveLanguage)
        {
            _ActiveLanguage = aActiveLanguage;
        }
        internal void SetActiveFileExt(string aActiveFileExt)
        {
            _ActiveFileExt = aActiveFileExt;
        }
        /// <summary>
        /// Resolved on every read from the active document frame's moniker
        /// (VSFPROPID_pszMkDocument), then looked up in the main table. It returns null when the
        /// table is empty, when no frame is active, when the frame has no path, or when the path is
        /// not tracked.
        /// </summary>
        public Document Active
        {
            get {
                // Avoids a crash while deleting all files in a project & getting the active document
                if (Documents.Count == 0)
                    return null;
                
                IVsWindowFrame activeWindowFrame = CodeRush.Windows.ActiveDocumentFrame;
                if (activeWindowFrame == null)
                    return null;
                string path = WindowFrameUtils.GetProperty<string>(activeWindowFrame, __VSFPROPID.VSFPROPID_pszMkDocument);
                if (String.IsNullOrEmpty(path))
                    return null;
                    return Find( path );
            }
        }
        /// <summary>
        /// When the active text document has a SourceDocument, that document is returned in its
        /// place. Non-text documents give null.
        /// </summary>
        public TextDocument ActiveTextDocument
        {
            get
            {
                Document result = Active;
                if (result == null)
                    return null;
                if (result is TextDocument)
                {
                    TextDocument doc = (TextDocument)result;
                    if (doc != null && doc.SourceDocument != null)
                        return doc.SourceDocument;
                    return doc;
                }
                return null;
            }
        } 
        public TextView ActiveTextView 
        { 
            get 
            {
                TextDocument result = ActiveTextDocument;
                return result == null ? null : result.LastActiveView;
            }
        }
        public string ActiveLanguage
        {
            get { return _ActiveLanguage; }
        }
        public string ActiveFileExt
        {
            get { return _ActiveFileExt; }
        }
        public string ActiveFileName
        {
            get { return _LastActiveFileName; }
        }
        /// <summary>
        /// Caret lines are checked against 1..Lines.Count. A line of 0, or one past the last line,
        /// gives an empty string rather than reaching GetText.
        /// </summary>
        public string ActiveLine
        {
            get 
            { 
                TextView view = CodeRush.TextViews.Active;
                if (view == null)
                    return string.Empty;
                int activeLine = view.Caret.Line;
                if ((activeLine < 1) || (activeLine > view.Lines.Count))
                    return string.Empty;
                return view.Lines.GetText(activeLine);
            }
        }
        /// <summary>
        /// This and the sibling properties each build a new collection through GetDocuments on
        /// every read, so results are snapshots of the main table.
        /// </summary>
        public ReadOnlyDocumentCollection AllDocuments
        {
            get { return GetDocuments(GetDocumentFlags.AllDocuments); }
        } 
        public ReadOnlyDocumentCollection AllProjectDocuments
        {
            get { return GetDocuments(GetDocumentFlags.CurrentProjectFiles); }
        } 
        public ReadOnlyDocumentCollection AllProjectTextDocuments
        {
            get { return GetDocuments(GetDocumentFlags.CurrentProjectFiles | GetDocumentFlags.OnlyTextDocuments); }
        } 
        public ReadOnlyDocumentCollection AllSolutionDocuments
        {
            get { return GetDocuments(GetDocumentFlags.SolutionFiles); }
        } 
        public ReadOnlyDocumentCollection AllSolutionTextDocuments
        {
            get { return GetDocuments(GetDocumentFlags.SolutionFiles | GetDocumentFlags.OnlyTextDocuments); }
        }
        public ReadOnlyDocumentCollection AllTextDocuments
        {
            get { return GetDocuments(GetDocumentFlags.AllTextDocuments); }
        }
        public int Count
        {
            get { return Documents.Count; }
        }
        public bool Formatting
        {
            get { return (_FormatCount > 0); }
        }
        public Document LastActive
        {
            get { return _LastActive; }
        }
        public bool Activate(Document doc, DocumentView view)
        {
            return Activate(doc, view, true);
        }

        /// <summary>
        /// Only Code and Design are handled. Any other DocumentView value returns false without
        /// activating anything.
        /// </summary>
        public bool Activate(Document doc, DocumentView view, bool forceOpen)
        {
            switch (view)
            {
                case DocumentView.Code:
                    return CodeRush.Editor.Activate(doc, forceOpen);
                case DocumentView.Design:
                    return CodeRush.Designer.Activate(doc, forceOpen);
            }
            return false;
        }
        /// <summary>
        /// Tries the preferred host (designer or editor) with the DTE document object. It falls
        /// back to the document's own Activate only when that host returns false.
        /// </summary>
        public void Activate(Document document, bool preferDesigner)
        {
            if (preferDesigner)
            {
                if (!CodeRush.Designer.Activate(document.DocumentObject))
                    document.Activate();
            }
            else
            {
                if (!CodeRush.Editor.Activate(document.DocumentObject))
                    document.Activate();
            }
        }
        public void Activate(Document document)
        {
            Activate(document, false);
        }
        /// <summary>
        /// Attaches to the storage of the document Active returns. It throws when the attachment is
        /// null or no document is active. GetObject and RemoveObject apply the same active-document
        /// check.
        /// </summary>
        public void AttachObject(string name, object attachment)
        {
            if (attachment == null)
                throw new ArgumentNullException("attachment");
            Document document = Active;
            if (document == null)
                throw new InvalidOperationException("There currently is not an active document.");
            document.Storage.AttachObject(name, attachment);
        }
        public void AttachObject(Document document, string name, object attachment)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (attachment == null)
                throw new ArgumentNullException("attachment");
            document.Storage.AttachObject(name, attachment);
        }
        public bool BelongsToValidProject(Document aDoc)
        {
            return aDoc.BelongsToValidProject();
        }
        /// <summary>
        /// This runs VS's Edit.FormatDocument command, which ehCommandExecuting intercepts, so
        /// CodeRush formatting is tried before VS's own.
        /// </summary>
        public void Format()
        {
            CodeRush.Command.Execute("Edit.FormatDocument");
        }
        /// <summary>
        /// The four numbers become one SourceRange, applied to the active text document. Nothing
        /// happens when no text document is active.
        /// </summary>
        public void Format(int startLine, int startOffset, int endLine, int endOffset)
        {
            Format(new SourceRange(startLine, startOffset, endLine, endOffset));
            return;
        }
        public void Format(SourceRange sourceRange)
        {
            TextDocument textDocument = ActiveTextDocument;
            if (textDocument != null)
                textDocument.Format(sourceRange);
        }
        /// <summary>
        /// Only the empty string maps to the active document. Any other value is used as a path
        /// lookup.
        /// </summary>
        public Document Get(string fileName)
        {
            if (fileName == "")
                return Active;
            return Find(fileName);
        }
        /// <summary>
        /// A null or empty name maps to ActiveFileName, which is the last-active path rather than
        /// the focused frame. The result is whatever wrapper the main table holds for it.
        /// </summary>
        public Document GetDesigner(string fileName)
        {
			if ((fileName == null) || fileName == String.Empty)
				fileName = ActiveFileName;
			Document document = Find(fileName);
		    return document;
        }
        public Document GetDesigner()
        {
            return GetDesigner(ActiveFileName);
        }
        /// <summary>
        /// Each DTE project in the list is mapped to a CodeRush Project and compared by reference.
        /// Entries that are not EnvDTE.Project are skipped, and a null list never matches.
        /// </summary>
        private bool ContainsProject( ArrayList projects, Project proj )
        {
            if ( projects == null )
                return false;
            int count = projects.Count;
            for ( int i = 0; i < count; i++ )
            {
                EnvDTE.Project myProject = projects[ i ] as EnvDTE.Project;
                if ( myProject != null )
                {
                    Project curProj = CodeRush.Project.GetProject( myProject );
                    if ( curProj != null && curProj == proj )
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Filters the main table by flags. SolutionFiles takes precedence: when it is set,
        /// CurrentProjectFiles is never checked. Documents without a project are always excluded,
        /// and with no solution the result is empty. A document with an empty project-relative path
        /// is kept only when MiscellaneousFiles is set. Example: with SolutionFiles |
        /// OnlyTextDocuments, a TextDocument in a solution project with a non-empty project file
        /// name is kept.
        /// </summary>
        public ReadOnlyDocumentCollection GetDocuments(GetDocumentFlags flags)
        {
            ArrayList list = new ArrayList();
            bool solutionFiles = (flags & GetDocumentFlags.SolutionFiles) == GetDocumentFlags.SolutionFiles;
            bool currentProjectFiles = (flags & GetDocumentFlags.CurrentProjectFiles) == GetDocumentFlags.CurrentProjectFiles;
            bool miscellaneousFiles = (flags & GetDocumentFlags.MiscellaneousFiles) == GetDocumentFlags.MiscellaneousFiles;
            bool onlyTextDocuments = (flags & GetDocumentFlags.OnlyTextDocuments) == GetDocumentFlags.OnlyTextDocuments;
            EnvDTE.Solution solution = CodeRush.ApplicationObject.Solution as EnvDTE.Solution;
            if (solution == null)
                return new ReadOnlyDocumentCollection(list);

            ArrayList solProjects = EnvDTEUtils.GetProjects(solution);

            foreach (Document doc in Documents.Values)
            {
                if ( doc == null )
                    continue;
                // This tests the exact runtime type, so instances of classes derived from
                // TextDocument are filtered out too.
                if ( ( onlyTextDocuments == true ) && ( ( doc.GetType() != typeof( TextDocument ) ) ) )
                    continue;
                Project docProject = doc.Project;
                if (docProject == null)
                    continue;
                string docRelPath = doc.ProjectFileName;
                // The active project is read again for each document in the loop.
                Project currentActiveProject = CodeRush.Project.Active;
                if ( solutionFiles == true )
                {
                    if (ContainsProject(solProjects, docProject) == false)
                        continue;
                }
                else
                    if ((currentProjectFiles == true) && (docProject != currentActiveProject))
                        continue;
                if ((miscellaneousFiles == false) && (docRelPath == string.Empty))
                    continue;
                list.Add(doc);
            }
            return new ReadOnlyDocumentCollection(list);
        }
        public object GetObject(string name)
        {
            Document document = Active;
            if (document == null)
                throw new InvalidOperationException("There currently is not an active document.");
            return document.Storage.GetObject(name);
        }
        public object GetObject(Document document, string name)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            return document.Storage.GetObject(name);
        }
        /// <summary>
        /// An empty name is replaced by ActiveFileName. The result is null when the path is
        /// untracked or the wrapper is not a text document.
        /// </summary>
        public TextDocument GetTextDocument(string fileName)
        {
			if (fileName == "")
				fileName = ActiveFileName;
            return Find(fileName) as TextDocument;
        }
        public TextDocument GetTextDocument()
        {
            return GetTextDocument(ActiveFileName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IDocument GetIDocumentImplementor(string fileName)
        {
            return GetTextDocument(fileName);
        }
        public void GdiPaintOnTextViews(EditorPaintEventHandler editorPaintEventHandler)
        {
            TextDocument activeTextDocument = ActiveTextDocument;
            if (activeTextDocument != null)
                activeTextDocument.GdiPaintOnViews(editorPaintEventHandler);
        }
        public LanguageElement Parse(TextDocument textDocument)
        {
            return CodeRush.Language.Parse(textDocument);
        }
        /// <summary>
        /// Parses _LastActive rather than Active, so the result follows the last SetLastActive call
        /// even if another window now has focus.
        /// </summary>
        public LanguageElement ParseActive()
        {
            TextDocument doc = _LastActive as TextDocument;
            if (doc != null)
                return CodeRush.Language.Parse(doc);
            return null;
        }
        public string GetProjectName(Document document)
        {
            if (document != null)
                return document.ProjectName;
            return string.Empty;
        }
        public void RefreshTextViews()
        {
            TextDocument document = ActiveTextDocument;
            if (document != null)
                document.RefreshViews();
        }
        public object RemoveObject(string name)
        {
            Document document = Active;
            if (document == null)
                throw new InvalidOperationException("There currently is not an active document.");
            return document.Storage.RemoveObject(name);
        }
        public object RemoveObject(Document document, string name)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            return document.Storage.RemoveObject(name);
        }
        public void InsertText(string text)
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;
            textView.Caret.Insert(text);
        }
        /// <summary>
        /// Lines below 1 give false. Calling TrimStart with an empty array trims whitespace, the
        /// same as calling it with no arguments, so indentation is ignored. StartsWith here uses
        /// current-culture comparison. With no active text document, the line is empty and only an
        /// empty prefix matches.
        /// </summary>
        public bool LineStartsWith(int line, string prefix)
        {
            if (line < 1)
                return false;
            string codeLine = GetLineAt(line);
            codeLine = codeLine.TrimStart(new char[] { });
            return codeLine.StartsWith(prefix);
        }
        public string GetLineAt(TextDocument document, int line)
        {
            if (document == null)
                return string.Empty;
            return document.GetLine(line);
        }
        public string GetLineAt(int line)
        {
            return GetLineAt(ActiveTextDocument, line);
        }
        /// <summary>
        /// Returns 4 when the name does not resolve to a tracked text document. An empty name
        /// resolves to ActiveFileName first.
        /// </summary>
        public int GetIndentSize(string fileName)
        {
            TextDocument textDocument = GetTextDocument(fileName);
            if (textDocument != null)
                return textDocument.IndentSize;
            return 4;
        }
        public string GetLeadingWhiteSpace(int line)
        {
            return CodeRush.StrUtil.GetLeadingWhiteSpace(GetLineAt(line));
        }
        public void DeleteCharsRight(EnvDTE.EditPoint aCursor, int aNumChars)
        {
            aCursor.Delete(aNumChars);
        }
        /// <summary>
        /// EnvDTE's Delete with a negative count deletes toward the start, so passing -aNumChars
        /// removes aNumChars characters before the edit point.
        /// </summary>
        public void DeleteCharsLeft(EnvDTE.EditPoint aCursor, int aNumChars)
        {
            aCursor.Delete(-aNumChars);
        }
        public void DeleteCharsLeft(EditPoint aCursor, int aNumChars)
        {
            aCursor.DeleteLeft(aNumChars);
        }
        /// <summary>
        /// Tries the tracked document's text first, then the CodeRush text buffer registered for
        /// the path. Null means neither source had the file, which tells GetText to fall back.
        /// </summary>
        private string GetTextFromTextDocument(string filePath)
        {
            TextDocument document = Find(filePath) as TextDocument;
            if (document != null)
                return document.Text;
            ITextBuffer textBuffer = CodeRush.TextBuffers[filePath];
            if (textBuffer != null)
                return textBuffer.Text;
            return null;
        }
        /// <summary>
        /// The lookup runs through CodeRush.Synchronization.Invoke. The closure's HasText tells
        /// "not found" apart from a document whose text is empty.
        /// </summary>
        private string GetTextFromVSIP(string filePath)
        {
            BaseGetTextClosure closure = new GetTextClosureVSIP(filePath);
            CodeRush.Synchronization.Invoke(new SynchronizedInvoker(closure.GetText));
            return closure.HasText ? closure.Text : null;
        }
        public string GetText(string filePath)
        {
            return GetText(filePath, false);
        }
        /// <summary>
        /// Sources are tried in order. With useDTE, DTE automation is used. Otherwise, versions
        /// later than VS2008 use tracked editor text, and older versions use the running document
        /// table, which is also the fallback if the first attempt throws. If all of these give
        /// null, the file is read from disk. A null or empty path, a missing file, or a failed
        /// read-permission demand logs and returns empty instead of throwing.
        /// </summary>
        public string GetText(string filePath, bool useDTE)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(filePath))
            {
                LogBase<Log>.SendErrorWithStackTrace("DocumentServices.GetText(): 'filePath' parameter is null or empty.");
                return string.Empty;
            }
            string text = null;
            if (useDTE)
            {
                BaseGetTextClosure closure = new GetTextClosureDTE(CodeRush.ApplicationObject, filePath);
                CodeRush.Synchronization.Invoke(new SynchronizedInvoker(closure.GetText));
                text = closure.HasText ? closure.Text : null;
            }
            else
            {
                try
                {
                    if (CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
                        text = GetTextFromTextDocument(filePath);
                    else
                        text = GetTextFromVSIP(filePath);
                }
                catch
                {
                    text = GetTextFromVSIP(filePath);
                }
            }
            if (text != null)
                return text;
            if (!File.Exists(filePath))
            {
                LogBase<Log>.SendErrorWithStackTrace("DocumentServices.GetText(): '{0}' does not exist.", filePath);
                return string.Empty;
            }
            try
            {
                new FileIOPermission(FileIOPermissionAccess.Read, filePath).Demand();
            }
            catch (SecurityException)
            {
                LogBase<Log>.SendErrorWithStackTrace("DocumentServices.GetText(): Insufficient permissions to access '{0}'.", filePath);
                return string.Empty;
            }
            // Encoding.Default is the system ANSI code page. This constructor still detects a byte
            // order mark, so a file with a UTF-8 or UTF-16 BOM is decoded by the BOM instead.
            using (StreamReader reader = new StreamReader(filePath, Encoding.Default))
                return reader.ReadToEnd();
        }
        /// <summary>
        /// Activates the file, then moves the caret only if the newly active text document has the
        /// same path. That check is a case-sensitive string comparison. An empty range only
        /// activates the file. Exceptions are logged and not rethrown.
        /// </summary>
        public void ShowCode(SourceFile fileNode, SourceRange range)
        {
            try
            {
                if (fileNode == null)
                    return;
                // Wipe out any highlighted text, otherwise it'll end up being replaced when we show new source.
                if (ActiveTextDocument != null)
                    CodeRush.Markers.Drop(MarkerStyle.System);
                CodeRush.File.Activate(fileNode.FilePath);
                TextDocument doc = ActiveTextDocument;
                if (doc == null)
                    return;
                if (doc.FullName != fileNode.FilePath)
                    return;
                TextView view = doc.ActiveView;
                if (view == null)
                    return;
                if (!range.IsEmpty)
                {
                    view.Caret.MoveTo(range.Start);
                    view.MakeVisible(range);
                }
            }
            catch (Exception ex) // Swallow this exception!
            {
                LogBase<Log>.SendException(ex);
            }
        }

        #region Nested Class: GetTextClosureDTE

        /// <summary>
        /// Reads text through DTE automation: it finds the open document by path, asks for its
        /// "TextDocument" object, and copies from the start point to the end point through an edit
        /// point. Any early return or exception leaves HasText false.
        /// </summary>
        private class GetTextClosureDTE : BaseGetTextClosure
        {
            private const string StrTextDocument = "TextDocument";
            private DTE _dte;

            public GetTextClosureDTE(DTE dte, string filePath) : base(filePath)
            {
                _dte = dte;
            }

            public override void GetText()
            {
                try
                {
                    DTE dte = _dte;
                    if (dte == null) 
                        return;
                    if (dte.Documents.Count == 0) 
                        return;
                    
                    EnvDTE.Document dteDoc = null;
                    try
                    {
                        // Item throws when no open document matches the path. That case is treated
                        // as not found rather than as an error.
                        dteDoc = dte.Documents.Item(FilePath);
                    }
                    catch
                    {
                        // Deleted from project, still trying to parse it.
                        return;
                    }
                    if (dteDoc == null) 
                        return;
                    EnvDTE.TextDocument textDoc = dteDoc.Object(StrTextDocument) as EnvDTE.TextDocument;
                    if (textDoc == null) 
                        return;

                    EnvDTE.TextPoint start = textDoc.StartPoint;
                    EnvDTE.TextPoint end = textDoc.EndPoint;
                    if (start == null || end == null) 
                        return;
                    EnvDTE.EditPoint cursor = start.CreateEditPoint();
                    if (cursor == null) 
                        return;
                    cursor.StartOfDocument();
                    string text = cursor.GetText(end);
                    SetText(text);
                }
                catch { }// Swallow this exception!
            }
        }

        #endregion

        #region Nested Class: GetTextClosureVSIP

        /// <summary>
        /// Reads from the running document table. FindAndLockDocument with flags 0 returns the
        /// document data as an IUnknown pointer. If that object is not itself a text buffer, it is
        /// asked as an IVsTextBufferProvider for its IVsTextLines. The buffer is then read as an
        /// IVsTextStream.
        /// </summary>
        private class GetTextClosureVSIP : BaseGetTextClosure
        {

            public GetTextClosureVSIP(string filePath) : base(filePath) { }

            public override void GetText()
            {
                IVsHierarchy unusedHierarchy;
                uint unusedItemID;
                IntPtr docData;
                uint unusedCookie;
                int result = VisualStudioServices.VsRunningDocumentTable.FindAndLockDocument(0, FilePath, out unusedHierarchy, out unusedItemID, out docData, out unusedCookie);
                if (result != VSConstants.S_OK) return;
                if (docData == IntPtr.Zero) return;
                object obj = Marshal.GetObjectForIUnknown(docData);
                // Release balances the reference the out pointer carries, once
                // GetObjectForIUnknown holds its own reference through the runtime callable
                // wrapper.
                Marshal.Release(docData);

                IVsTextBuffer textBuffer = obj as IVsTextBuffer;
                if (textBuffer == null)
                {
                    IVsTextBufferProvider bufferProvider = obj as IVsTextBufferProvider;
                    IVsTextLines lines;
                    if ((bufferProvider != null) && (bufferProvider.GetTextBuffer(out lines) == VSConstants.S_OK))
                        textBuffer = lines;
                }
                IVsTextStream stream = textBuffer as IVsTextStream;
                if (stream == null) 
                    return;
                int size;
                // A failed size query is treated as zero, so nothing is read and HasText stays
                // false.
                if (stream.GetSize(out size) != VSConstants.S_OK)
                    size = 0;
                if (size <= 0) return;

                // Allocates one UTF-16 unit per character plus one spare, so 10 characters take
                // (10 + 1) * 2 = 22 bytes. PtrToStringUni reads up to the first zero character, so
                // the spare unit after the copied range is set to a terminator.
                IntPtr buffer = Marshal.AllocCoTaskMem((size + 1) * 2);
                Marshal.WriteInt16(buffer, size * 2, 0);
                try
                {
                    // Copies size characters starting at position 0. If GetStream fails, no text
                    // is set and the memory is still freed in the finally block.
                    if (stream.GetStream(0, size, buffer) == VSConstants.S_OK)
                    {
                        string text = Marshal.PtrToStringUni(buffer);
                        SetText(text);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }
        }

        #endregion

        #region Nested Class: BaseGetTextClosure

        /// <summary>
        /// Carries one path in and one result out of a synchronized call. SetText marks HasText, so
        /// a successful read of an empty document is distinct from no read.
        /// </summary>
        private abstract class BaseGetTextClosure
        {
            private string _FilePath;
            private string _Text;
            private bool _HasText;

            public BaseGetTextClosure(string filePath)
            {
                this._FilePath = filePath;
            }
            public abstract void GetText();

            protected void SetText(string text)
            {
                _Text = text;
                _HasText = true;
            }
            public string FilePath
            {
                get { return _FilePath; }
            }
            public string Text
            {
                get { return _Text; }
            }
            public bool HasText
            {
                get { return _HasText; }
            }
        }

        #endregion

        /// <summary>
        /// Rescans windows first, then yields main-table entries, followed by VS-opened entries
        /// whose path is not in the main table. Because this is an iterator, the rescan runs on the
        /// first MoveNext, not when the method is called.
        /// </summary>
        public IEnumerable<Document> GetAllOpenedDocuments()
        {
            HashOpenedDocuments();

            foreach (Document document in this)
            {
                yield return document;
            }

            foreach (Document document in VSOpenedDocuments.Values)
            {
                if (Documents.ContainsKey(document.FullName))
                    continue;

                yield return document;
            }
        }

        /// <summary>
        /// This is stored only; nothing in this service reads it.
        /// </summary>
        public ICollapsibleRegionsProvider CollapsibleRegionsProvider
        {
            get { return _CollapsibleRegionsProvider; }
            set { _CollapsibleRegionsProvider = value; }
        }
        #endregion

        /// <summary>
        /// Same lookup as Find: case-insensitive, and null for untracked paths.
        /// </summary>
        public Document this[string path]
        {
            get { return Find(path); }
        }

        public IEnumerator GetEnumerator()
        {
            return Documents.Values.GetEnumerator();
        }

        #region Compatibility

        /// <summary>
        /// Kept for older callers. Both overloads forward to GetTextDocument, so an empty name
        /// means the active file name.
        /// </summary>
        [Obsolete("Use GetTextDocument.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Document GetCodeDoc(string fileName)
        {
            return GetTextDocument(fileName);
        }
        [Obsolete("Use GetTextDocument.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Document GetCodeDoc()
        {
            return GetTextDocument(ActiveFileName);
        }

        [Obsolete("Use CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetLeadingWhiteSpaceCharCount(string codeLine)
        {
            return CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(codeLine);
        }

        [Obsolete("Use CodeRush.StrUtil.GetLeadingWhiteSpace")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetLeadingWhiteSpace(string codeLine)
        {
            return CodeRush.StrUtil.GetLeadingWhiteSpace(codeLine);
        }
        /// <summary>
        /// Forwards to GetProjectName, which returns empty for a null document.
        /// </summary>
        [Obsolete("Use GetProjectName instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ProjectName(Document document)
        {
            return GetProjectName(document);
        }
        #endregion

    }
}
