/*
 * A command filter placed in a text view's command chain that, while CodeRush is loaded and
 * IntelliSense features are enabled, handles switching completion sets, committing on Return and
 * starting a completion session for complete-word. It tracks one completion session at a time by
 * listening to the view's IntelliSense session stack. Each newly added session replaces the
 * tracked one, and the previous session is dismissed later on the UI dispatcher, where the set
 * stored under "DxSelectedSet" is also reselected. When the tracked session is dismissed, an
 * EventNexus event is raised with the caret position, file and element under the caret. A
 * buffer-changed flag, cleared on each Exec, decides whether complete-word starts a session of its
 * own.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.Utils;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Wpf;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.OLE.Interop;

#endregion

namespace DevExpress.ZenmeRix.MefComponents
{
    /// <summary>
    /// Reason a completion was triggered; nothing in this class reads it.
    /// </summary>
    internal enum TriggerCompletionReason
    {
        HotKey,
        AutomaticSuggestion
    }

    internal class IntellisenseCommandHandler : IOleCommandTarget
    {
        /// <summary>
        /// Command IDs that Exec compares with nCmdID; Exec does not look at pguidCmdGroup.
        /// </summary>
        const uint CmdIdNextCompletionSet = 145;
        const uint CmdIdPreviousCompletionSet = 146;
        const uint CmdIdCompleteWord = 107;

        /// <summary>
        /// Attaches to the view's buffer and close events, inserts itself before the view's
        /// existing command handler and, when the broker service has a session stack for the view,
        /// watches that stack for new sessions.
        /// </summary>
        internal IntellisenseCommandHandler(IVsTextView textViewAdapter, ITextView textView, VsTextViewCreationListener provider)
        {
            _TextView = textView;
            _TextView.TextBuffer.Changed += TextBuffer_Changed;
            _TextView.Closed += TextView_Closed;
            _Provider = provider;

            // add this to the filter chain
            textViewAdapter.AddCommandFilter(this, out _NextCommandHandler);

            // With no stack, ehCollectionChanged never runs, so _Session changes only through
            // TriggerCompletion.
            _Stack = _Provider.IntellisenseService.GetStackForTextView(textView);
            if (_Stack != null)
                ((INotifyCollectionChanged)_Stack.Sessions).CollectionChanged += ehCollectionChanged;
        }
        /// <summary>
        /// Set by any edit; Exec clears it before forwarding a command, so HandleCompleteWord sees
        /// true only if the forwarded command itself changed the text.
        /// </summary>
        void TextBuffer_Changed(object sender, TextContentChangedEventArgs e)
        {
            _TextBufferWasChanged = true;
        }
        /// <summary>
        /// Detaches the two handlers attached in the constructor.
        /// </summary>
        private void TextView_Closed(object sender, EventArgs e)
        {
            _TextView.TextBuffer.Changed -= TextBuffer_Changed;
            _TextView.Closed -= TextView_Closed;
        }
        /// <summary>
        /// Picks the presenter's dispatcher when the session presenter is a WPF element, otherwise
        /// the WPF text view's visual element dispatcher, otherwise null.
        /// </summary>
        private Dispatcher GetDispatcher(ICompletionSession session)
        {
            FrameworkElement element = session != null ? session.Presenter as FrameworkElement : null;
            if (element != null)
                return element.Dispatcher;
            IWpfTextView wpfTextView = _TextView as IWpfTextView;
            if (wpfTextView != null && wpfTextView.VisualElement != null)
                return wpfTextView.VisualElement.Dispatcher;
            return null;
        }
        /// <summary>
        /// Queues the work with BeginInvoke instead of running it inline. By the time it runs,
        /// ehCollectionChanged has already assigned the new session to _Session, so _Session in the
        /// lambda refers to the replacement.
        /// </summary>
        void ProcessSessionSwitchingAsync(ICompletionSession completionSessionToDismiss)
        {
            if (!IntellisenseHelper.IntellisenseFeaturesEnabled)
                return;

            Dispatcher dispatcher = GetDispatcher(completionSessionToDismiss);
            // With no dispatcher, the old session is left undismissed and no set is reselected.
            if (dispatcher == null)
                return;

            dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    if (completionSessionToDismiss != null)
                    {
                        // Skips dismissal when the queued session is again the tracked one, for
                        // example when the same session was added twice.
                        if (_Session != completionSessionToDismiss && !completionSessionToDismiss.IsDismissed)
                            completionSessionToDismiss.Dismiss();
                    }

                    Microsoft.VisualStudio.Language.Intellisense.CompletionSet dxSet = null;
                    // Restores the set that IntellisenseCompletionSource recorded under
                    // "DxSelectedSet". This only happens when the session has two or more sets and
                    // that set is not already selected.
                    if (_Session != null && !_Session.IsDismissed && _Session.CompletionSets != null && _Session.CompletionSets.Count > 1)
                        if (_Session.Properties != null && _Session.Properties.TryGetProperty<Microsoft.VisualStudio.Language.Intellisense.CompletionSet>("DxSelectedSet", out dxSet))
                            if (dxSet != null && _Session.SelectedCompletionSet != dxSet)
                                _Session.SelectedCompletionSet = dxSet;
                }
                catch
                { }
            }), new object[0]);
        }

        /// <summary>
        /// Only Add notifications are handled, and only their first new item, which must be an
        /// ICompletionSession; removals and resets are ignored.
        /// </summary>
        void ehCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add || e.NewItems.Count <= 0 || !(e.NewItems[0] is ICompletionSession))
                return;

            ICompletionSession newSession = e.NewItems[0] as ICompletionSession;

            // Called before _Session is replaced, so it receives the outgoing session.
            ProcessSessionSwitchingAsync(_Session);

            // Moves the Dismissed subscription from the old session to the new one, so only the
            // tracked session raises ehCompletionSessionDismissed.
            if (_Session != null)
                _Session.Dismissed -= ehCompletionSessionDismissed;
            _Session = newSession;
            _Session.Dismissed += ehCompletionSessionDismissed;
        }

        /// <summary>
        /// Reads _Session rather than sender, so it reports the currently tracked session. Any
        /// exception is logged instead of being thrown back to the editor.
        /// </summary>
        void ehCompletionSessionDismissed(object sender, EventArgs e)
        {
            try
            {
                if (!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
                {
                    return;
                }
                if (_Session == null)
                    return;
                IntellisenseSessionDismissedEventArgs ea = InitSessionDismissedArgs(_Session);
                if (ea != null)
                    EventNexus.OnIntellisenseSessionDismissed(ea);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Returns null when the session has no CodeRush text view, caret or active file; the
        /// caller then raises no event.
        /// </summary>
        IntellisenseSessionDismissedEventArgs InitSessionDismissedArgs(ICompletionSession session)
        {
            if (session == null)
                return null;

            TextView textView = IntellisenseHelper.GetTextView(session);
            SourceFile file = IntellisenseHelper.GetActiveFile(session);
            if (textView == null || textView.Caret == null || file == null)
                return null;

            SourcePoint sourcePoint = textView.Caret.SourcePoint;
            LanguageElement element = file.GetChildAt(sourcePoint);

            return new IntellisenseSessionDismissedEventArgs(textView, sourcePoint, file, element);
        }

        /// <summary>
        /// Maps the caret to the first buffer whose content type is not projection, using
        /// Predecessor affinity so a caret at a boundary maps to the preceding text. It then
        /// creates a caret-tracking session at that point, marks it with "DxNeedParseFile" and
        /// starts it. Returns false, with no session, when the caret cannot be mapped. The
        /// profiling task runs only when the profiling service logs to disk, and the finally block
        /// ends it on every path.
        /// </summary>
        bool TriggerCompletion()
        {
            IProfilingTask profiling = null;
            if (ParserServices.HasProfilingService && ParserServices.ProfilingService.LogToDisk)
                profiling = ParserServices.ProfilingService.StartTask("TriggerCompletion");

            try
            {
                SnapshotPoint? caretPoint =
                    _TextView.Caret.Position.Point.GetPoint(textBuffer => (!textBuffer.ContentType.IsOfType("projection")), PositionAffinity.Predecessor);

                if (!caretPoint.HasValue)
                    return false;

                _Session = _Provider.CompletionBroker.CreateCompletionSession(_TextView,
                    caretPoint.Value.Snapshot.CreateTrackingPoint(caretPoint.Value.Position, PointTrackingMode.Positive),
                    true);
                _Session.Properties.AddProperty("DxNeedParseFile", true);

                _Session.Start();
                return true;
            }
            finally
            {
                if (profiling != null)
                    ParserServices.ProfilingService.EndTask(profiling);
            }
        }

        /// <summary>
        /// Cycles the selected set with wraparound. Example with three sets: selected index 2 with
        /// increase goes to 3, which wraps to 0; index 0 with decrease wraps to 2. With no
        /// selection, the first set is chosen whatever the direction. With a single selected set,
        /// S_FALSE is returned so the command goes on to the next handler.
        /// </summary>
        int HandleTab(bool increase)
        {
            if (_Session == null || _Session.IsDismissed || _Session.CompletionSets == null)
                return VSConstants.S_FALSE;

            if (_Session.SelectedCompletionSet == null)
            {
                if (_Session.CompletionSets.Count > 0)
                {
                    _Session.SelectedCompletionSet = _Session.CompletionSets[0];
                    return VSConstants.S_OK;
                }
            }
            else
            {
                if (_Session.CompletionSets.Count > 1)
                {
                    int currentIndex = _Session.CompletionSets.IndexOf(_Session.SelectedCompletionSet);
                    // The selected set is not among CompletionSets, so no neighbour can be
                    // computed.
                    if (currentIndex == -1)
                        return VSConstants.S_FALSE;

                    if (increase)
                    {
                        currentIndex++;
                        if (currentIndex >= _Session.CompletionSets.Count)
                            currentIndex = 0;
                    }
                    else
                    {
                        currentIndex--;
                        if (currentIndex < 0)
                            currentIndex = _Session.CompletionSets.Count - 1;
                    }
                    if (currentIndex >= 0 && currentIndex < _Session.CompletionSets.Count)
                    {
                        _Session.SelectedCompletionSet = _Session.CompletionSets[currentIndex];
                        return VSConstants.S_OK;
                    }
                }
            }
            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// Commits only a fully selected completion. Otherwise Return goes on to the next handler,
        /// for example to insert a newline.
        /// </summary>
        int HandleReturn()
        {
            if (_Session == null || _Session.IsDismissed)
                return VSConstants.S_FALSE;

            if (_Session.SelectedCompletionSet == null ||
                _Session.SelectedCompletionSet.SelectionStatus == null ||
                _Session.SelectedCompletionSet.SelectionStatus.IsSelected == false)
                return VSConstants.S_FALSE;

            // The type check is exact, so subclasses of the Visual Studio Completion type are not
            // committed here.
            if (_Session.SelectedCompletionSet.SelectionStatus.Completion.GetType() != typeof(Microsoft.VisualStudio.Language.Intellisense.Completion))
                return VSConstants.S_FALSE;

            _Session.Commit();
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Runs after the complete-word command has been forwarded. It starts a session only when
        /// that command left the buffer unchanged and left no live tracked session.
        /// </summary>
        int HandleCompleteWord()
        {
            if (!_TextBufferWasChanged)
                if (_Session == null || _Session.IsDismissed)
                {
                    TriggerCompletion();
                    return VSConstants.S_OK;
                }
            return VSConstants.S_FALSE;
        }

        #region Implementation of IOleCommandTarget

        /// <summary>
        /// The order is: handle the set-switch and Return commands first, and stop there if they
        /// were handled. Otherwise forward to the next handler, dismiss a session that was replaced
        /// during forwarding, and finally try complete-word.
        /// </summary>
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // With CodeRush not loaded, every command goes straight to the next handler.
            if (!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
            {
                return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }
            if (!IntellisenseHelper.IntellisenseFeaturesEnabled)
                return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

            switch (nCmdID)
            {
                case CmdIdNextCompletionSet:
                {
                    if (HandleTab(true) == VSConstants.S_OK)
                        return VSConstants.S_OK;
                    break;
                }
                case CmdIdPreviousCompletionSet:
                {
                    if (HandleTab(false) == VSConstants.S_OK)
                        return VSConstants.S_OK;
                    break;
                }
                case (uint)VSConstants.VSStd2KCmdID.RETURN:
                {
                    if (HandleReturn() == VSConstants.S_OK)
                        return VSConstants.S_OK;
                    break;
                }
                default:
                {
                    break;
                }
            }

            // clear flag that previous event was text changed
            _TextBufferWasChanged = false;

            // Captured so that a session replaced while the next handler runs can be dismissed
            // right away, rather than only by the queued dispatcher work.
            ICompletionSession prevSession = _Session;

            int retVal = _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

            if (prevSession != null && !prevSession.IsDismissed)
                if (prevSession != _Session)
                    prevSession.Dismiss();

            switch (nCmdID)
            {
                // Handled after forwarding so the next handler's complete-word runs first, and its
                // effect on the buffer and on _Session is known.
                case CmdIdCompleteWord:
                {
                    if (HandleCompleteWord() == VSConstants.S_OK)
                        return VSConstants.S_OK;
                    break;
                }
            }
            // Otherwise the next handler's result is returned unchanged.
            return retVal;
        }

        /// <summary>
        /// Command status is left entirely to the next handler.
        /// </summary>
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return _NextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }
        #endregion

        /// <summary>
        /// Received from AddCommandFilter; every command not handled here goes to it.
        /// </summary>
        IOleCommandTarget    _NextCommandHandler;
        ITextView            _TextView;
        VsTextViewCreationListener _Provider;
        /// <summary>
        /// The session currently tracked; set by ehCollectionChanged and TriggerCompletion and read
        /// by every handler.
        /// </summary>
        ICompletionSession _Session;
        IIntellisenseSessionStack _Stack;
        bool _TextBufferWasChanged = false;
    }
}
