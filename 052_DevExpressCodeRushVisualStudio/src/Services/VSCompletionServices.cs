/*
 * Reports the state of Visual Studio IntelliSense (completion, signature help, quick info and
 * event-hookup tips) for the active view or a given CodeRush view, and acts on completion sessions
 * by dismissing, committing, triggering or stopping them. MEF exports the class both as the
 * completion service and as a listener for new document text views. When a view is created, it
 * registers a session stack handler for that view with the manager and removes it when the view
 * closes, and the top completion session lookups read from that registration. Most queries start
 * from the active WPF view and return false or null as soon as any link in the chain is missing.
 * Completion activity is tested through the broker, then through the top session's selected
 * completion set, and optionally through a completion controller stored on the view's subject
 * buffer.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Text;
using DevExpress.CodeRush.VisualStudio.CodeCompletion;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using crTextView = DevExpress.CodeRush.TextEditor.ITextView;

namespace DevExpress.CodeRush.VisualStudio.Services
{
    /// <summary>
    /// The ContentType and TextViewRole attributes limit the creation callbacks to document-role
    /// views whose content type is "text" or derives from it.
    /// </summary>
    [Export(typeof(ICompletionServices))]
    [Export(typeof(IVsTextViewCreationListener))]
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    internal class VSCompletionServices : ICompletionServices, IVsTextViewCreationListener, IWpfTextViewCreationListener
    {
        /// <summary>
        /// Used through GetVsServices, which falls back to VSServices.Instance when this import is
        /// null.
        /// </summary>
        [Import] public IVsServices VsServices { get; set; }
        [Import] public ICompletionBroker CompletionBroker { get; set; }
        [Import] public ISignatureHelpBroker SignatureHelpBroker { get; set; }
        [Import] public IQuickInfoBroker QuickInfoBroker { get; set; }
        [Import] public IIntellisenseSessionStackMapService IntellisenseSessionsStackMapService { get; set; }
        [Import] public IEditorOperationsFactoryService EditorOperationsFactory { get; set; }

        /// <summary>
        /// Supplies the manager that holds one session stack handler per WPF view; registration
        /// happens in TextViewCreated and removal in ehWpfTextViewClosed.
        /// </summary>
        [Import] public ISessionStackHandlersManagerProvider ManagerProvider { get; set; }

        /// <summary>
        /// Subscribes to Closed so that the view's session stack handler is removed when the view
        /// goes away; a null view is ignored.
        /// </summary>
        void HookWpfTextViewEvents(IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return;
            wpfTextView.Closed += ehWpfTextViewClosed;
        }

        void UnHookWpfTextViewEvents(IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return;
            wpfTextView.Closed -= ehWpfTextViewClosed;
        }

        /// <summary>
        /// Removes the handler for the closing view and then unsubscribes. Exceptions are logged
        /// and not rethrown, so a failure here does not escape into the editor's Closed event.
        /// </summary>
        void ehWpfTextViewClosed(object sender, EventArgs e)
        {
            try
            {
                IWpfTextView wpfTextView = sender as IWpfTextView;

                ManagerProvider.GetManager().RemoveSessionStackHandler(wpfTextView);

                UnHookWpfTextViewEvents(wpfTextView);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        ICompletionSession GetTopCompletionSession()
        {
            IWpfTextView wpfTextView = GetActiveWpfTextView();
            return GetTopCompletionSession(wpfTextView);
        }

        /// <summary>
        /// Returns the top completion session tracked by the handler registered for this view. The
        /// view is cast to IWpfTextView because handlers are added and looked up by WPF view; a
        /// missing provider, manager or handler yields null.
        /// </summary>
        ICompletionSession GetTopCompletionSession(ITextView textView)
        {
            if (textView == null)
                return null;
            if (ManagerProvider == null)
                return null;

            var sessionStackHandlersManager = ManagerProvider.GetManager();
            if (sessionStackHandlersManager == null)
                return null;

            var sessionStackHandler = sessionStackHandlersManager.GetSessionStackHandler(textView as IWpfTextView);
            if (sessionStackHandler == null)
                return null;

            return sessionStackHandler.TopCompletionSession;
        }

        /// <summary>
        /// Prefers the MEF-imported services and uses the static instance only when the import is
        /// null.
        /// </summary>
        IVsServices GetVsServices()
        {
            var vsServices = VsServices;
            if (vsServices == null)
                vsServices = VSServices.Instance;
            return vsServices;
        }

        IWpfTextView GetActiveWpfTextView()
        {
            var vsServices = GetVsServices();
            if (vsServices == null)
                return null;

            return vsServices.GetActiveWpfTextView();
        }

        /// <summary>
        /// The filter text is the part of the current snapshot covered by the completion set's
        /// ApplicableTo span, that is, the typed text the list filters on. For example, after
        /// typing "str" it is "str". Returns null when the view, buffer, snapshot or span is
        /// missing.
        /// </summary>
        string GetFilterText(IWpfTextView wpfTextView, ITrackingSpan applicableTo)
        {
            if (wpfTextView == null
                || wpfTextView.TextBuffer == null
                || wpfTextView.TextBuffer.CurrentSnapshot == null)
                return null;

            if (applicableTo == null)
                return null;

            return applicableTo.GetText(wpfTextView.TextBuffer.CurrentSnapshot);
        }

        /// <summary>
        /// Matches when the completion starts with the filter text ignoring case, for example
        /// "GetFilterText" with "get". Failing that, it matches when any part returned by
        /// StringExt.CamelParts starts with the filter text. A null on either side never matches.
        /// </summary>
        bool Contains(string completionText, string filterText)
        {
            if (completionText == null || filterText == null)
                return false;

            if (completionText.StartsWith(filterText, StringComparison.OrdinalIgnoreCase))
                return true;

            var parts = StringExt.CamelParts(completionText);
            if (parts == null)
                return false;

            return parts.Any(part => part.StartsWith(filterText, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Matches uppercase initials in order. Each filter character must be uppercase, and it is
        /// searched for from j onward, with j stepping one past each hit. Example: "GFT" against
        /// "GetFilterText" finds G at 0, F at 3 and T at 9, ends with j=10 and matches. Against
        /// "GXT", X is never found, so j runs to 13, steps to 14, then 15, which exceeds the length
        /// and fails. An empty filter matches any non-empty completion, and a lowercase filter
        /// character fails at once.
        /// </summary>
        bool HasCamelCaseMatch(string completionText, string filterText)
        {
            if (completionText == null || filterText == null)
                return false;

            int i = 0, j = 0;
            for (; i < filterText.Length; i++, j++)
            {
                char c = filterText[i];
                if (!char.IsUpper(c))
                    return false;
                while (j < completionText.Length && completionText[j] != c)
                    j++;
            }

            if (completionText.Length == 0 || j > completionText.Length)
                return false;

            return true;
        }

        bool CheckActiveCompletionSessionViaSelectedCompletionSet(ITextView textView)
        {
            if (textView == null)
                return false;

            var session = GetTopCompletionSession(textView);
            return CheckActiveCompletionSessionViaSelectedCompletionSet(textView, session);
        }

        /// <summary>
        /// A session counts as active only if it is started, not dismissed, and has a selected
        /// completion set whose selection status carries a completion. Callers rely on these checks
        /// before they dereference SelectedCompletionSet.SelectionStatus.Completion.
        /// </summary>
        bool CheckActiveCompletionSessionViaSelectedCompletionSet(ITextView textView, ICompletionSession session)
        {
            if (textView == null)
                return false;

            if (session == null)
                return false;

            if (!session.IsStarted || session.IsDismissed)
                return false;

            if (session.SelectedCompletionSet == null || session.SelectedCompletionSet.SelectionStatus == null || session.SelectedCompletionSet.SelectionStatus.Completion == null)
                return false;

            return true;
        }

        /// <summary>
        /// Reads the controller stored as a per-subject-buffer property under the key from
        /// RoslynServiceUtils. The first lookup requests the controller type, and on failure a
        /// second lookup requests typeof(object). Returns null when neither finds it.
        /// </summary>
        object GetRoslynCompletionController(ITextView textView)
        {
            if (textView == null)
                return null;

            var subjectBuffer = textView.TextBuffer;
            if (subjectBuffer == null)
                return null;

            object value;
            var completionControllerType = RoslynServiceUtils.GetCompletionControllerType();
            var completionControllerKey = RoslynServiceUtils.GetCompletionControllerKey();
            if (TextViewExtensionsHelper.TryGetPerSubjectBufferProperty(textView, subjectBuffer, completionControllerKey, completionControllerType, out value))
                return value;

            if (TextViewExtensionsHelper.TryGetPerSubjectBufferProperty(textView, subjectBuffer, completionControllerKey, typeof(object), out value))
                return value;
            return null;
        }

        /// <summary>
        /// Asks RoslynServiceUtils whether the controller found on the view's buffer reports an
        /// active completion session; if there is no controller, the answer is false.
        /// </summary>
        bool CheckActiveCompletionSessionViaController_HACK(ITextView textView)
        {
            var controller = GetRoslynCompletionController(textView);
            if (controller == null)
                return false;

            return RoslynServiceUtils.HasActiveCompletionSession(controller);
        }

        #region Library Implementation
        /// <summary>
        /// Dismisses every IntelliSense session the broker holds for the active view, not only
        /// completion; it does nothing without an active view.
        /// </summary>
        public void DismissAll()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return;

            CompletionBroker.DismissAllSessions(textView);
        }
        #endregion

        #region Library Implementation for Visual Studio

        /// <summary>
        /// Returns true at the first check that succeeds: the broker, then the top tracked
        /// session's selection. The controller check runs only when checkCalculationTime is true,
        /// and it is the same test IsCompletionCalculating uses, so a session the controller
        /// reports also counts.
        /// </summary>
        bool IsCompletionActive(bool checkCalculationTime, ITextView textView)
        {
            if (CompletionBroker != null && CompletionBroker.IsCompletionActive(textView))
                return true;

            if (CheckActiveCompletionSessionViaSelectedCompletionSet(textView))
                return true;

            if (checkCalculationTime && CheckActiveCompletionSessionViaController_HACK(textView))
                return true;

            return false;
        }

        bool IsSignatureHelpActive(ITextView textView)
        {
            if (SignatureHelpBroker == null)
                return false;

            return SignatureHelpBroker.IsSignatureHelpActive(textView);
        }

        bool IsQuickInfoActive(ITextView textView)
        {
            if (QuickInfoBroker == null)
                return false;

            return QuickInfoBroker.IsQuickInfoActive(textView);
        }

        public bool IsCompletionActive(bool checkCalculationTime)
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return false;

            return IsCompletionActive(checkCalculationTime, textView);
        }

        public bool IsSignatureHelpActive()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return false;

            return IsSignatureHelpActive(textView);
        }

        /// <summary>
        /// Event hookup counts as active only when the top session on the view's IntelliSense stack
        /// is a quick info session whose Properties hold the key "EventHookup" with the string
        /// value "EventHookup". Any other top session, or a missing or different value, gives
        /// false.
        /// </summary>
        public bool IsEventHookupSessionActive()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return false;

            var stack = IntellisenseSessionsStackMapService.GetStackForTextView(textView);
            if (stack == null)
                return false;

            var session = stack.TopSession as IQuickInfoSession;
            if (session == null)
                return false;

            var actionType = "EventHookup";
            string value;
            if (!session.Properties.TryGetProperty(actionType, out value))
                return false;
            return value == actionType;
        }

        public bool IsQuickInfoActive()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return false;

            return IsQuickInfoActive(textView);
        }
        #endregion

        #region API

        /// <summary>
        /// These API overloads take a CodeRush view, and anything that is not a CRTextView gives
        /// false. Otherwise they forward the underlying Visual Studio WPF view to the private
        /// checks.
        /// </summary>
        public bool IsCompletionActive(bool checkCalculationTime, crTextView textView)
        {
            var visualTextView = textView as CRTextView;
            if (visualTextView == null)
                return false;

            return IsCompletionActive(checkCalculationTime, visualTextView.VisualStudioWpfTextView);
        }

        public bool IsSignatureHelpActive(crTextView textView)
        {
            var visualTextView = textView as CRTextView;
            if (visualTextView == null)
                return false;

            return IsSignatureHelpActive(visualTextView.VisualStudioWpfTextView);
        }

        public bool IsQuickInfoActive(crTextView textView)
        {
            var visualTextView = textView as CRTextView;
            if (visualTextView == null)
                return false;

            return IsQuickInfoActive(visualTextView.VisualStudioWpfTextView);
        }

        /// <summary>
        /// Both outputs start false and stay false for a NUL character, no tracked session, or no
        /// selected completion. Otherwise CodeCompletionUtils decides, from the item behind the
        /// selected completion, whether the character commits it.
        /// </summary>
        public void IsCommitCharacter(char ch, out bool handled, out bool result)
        {
            handled = false;
            result = false;
            if (ch == '\0')
                return;

            var session = GetTopCompletionSession();
            if (session == null)
                return;
            if (session.SelectedCompletionSet == null || session.SelectedCompletionSet.SelectionStatus == null)
                return;

            var completion = session.SelectedCompletionSet.SelectionStatus.Completion;
            if (completion == null)
                return;

            var filter = CodeCompletionUtils.GetCompletionItem(completion);
            if (filter == null)
                return;

            CodeCompletionUtils.IsCommitCharacter(filter, ch, out handled, out result);
        }

        /// <summary>
        /// A selection status can carry a completion while IsSelected is false, so this requires
        /// both the active-session checks and IsSelected.
        /// </summary>
        bool SessionHasSelectedCompletion(IWpfTextView textView, ICompletionSession session)
        {
            if (!CheckActiveCompletionSessionViaSelectedCompletionSet(textView, session))
                return false;

            if (!session.SelectedCompletionSet.SelectionStatus.IsSelected)
                return false;
            return true;
        }

        /// <summary>
        /// Calls compare with the selected item's display text and the typed filter text. It
        /// returns false, without calling compare, when nothing is selected, the span text is
        /// unavailable, or the display text is null or empty.
        /// </summary>
        bool HasSelectedCompletionAndCheckEditorText(Func<string, string, bool> compare)
        {
            var textView = GetActiveWpfTextView();
            var session = GetTopCompletionSession(textView);

            if (!SessionHasSelectedCompletion(textView, session))
                return false;

            var filterText = GetFilterText(textView, session.SelectedCompletionSet.ApplicableTo);
            if (filterText == null)
                return false;

            var completionText = session.SelectedCompletionSet.SelectionStatus.Completion.DisplayText;
            if (string.IsNullOrEmpty(completionText))
                return false;

            return compare.Invoke(completionText, filterText);
        }

        public bool SelectedCompletionTextMatchEditorText()
        {
            // Requires case-sensitive ordinal equality, so "String" does not match a typed
            // "string".
            Func<string, string, bool> compare = (completionText, filterText) => string.CompareOrdinal(completionText, filterText) == 0;
            return HasSelectedCompletionAndCheckEditorText(compare);
        }

        /// <summary>
        /// With checkEditorText, the selected item must also match the typed text by a prefix or
        /// part-prefix match (case-insensitive) or by an uppercase-initials match. Without it, a
        /// selected item in an active session is enough.
        /// </summary>
        public bool HasSelectedCompletion(bool checkEditorText = true)
        {
            if (checkEditorText)
            {
                Func<string, string, bool> compare = (completionText, filterText) =>
                {
                    return Contains(completionText, filterText) || HasCamelCaseMatch(completionText, filterText);
                };
                return HasSelectedCompletionAndCheckEditorText(compare);
            }
            else
            {
                var textView = GetActiveWpfTextView();
                var session = GetTopCompletionSession(textView);
                return SessionHasSelectedCompletion(textView, session);
            }
        }

        /// <summary>
        /// Applies the same active and IsSelected checks as SessionHasSelectedCompletion and
        /// returns null when either fails.
        /// </summary>
        public string GetSelectedCompletionDisplayText()
        {
            var textView = GetActiveWpfTextView();
            var session = GetTopCompletionSession(textView);

            if (!CheckActiveCompletionSessionViaSelectedCompletionSet(textView, session))
                return null;

            if (!session.SelectedCompletionSet.SelectionStatus.IsSelected)
                return null;
            return session.SelectedCompletionSet.SelectionStatus.Completion.DisplayText;
        }

        /// <summary>
        /// Commits every completion session the broker reports for the view, not just the top
        /// tracked one; a non-CRTextView or a view without a WPF view is ignored.
        /// </summary>
        public void Commit(crTextView textView)
        {
            var visualTextView = textView as CRTextView;

            var wpfTextView = visualTextView?.VisualStudioWpfTextView;
            if (wpfTextView == null)
                return;

            var sessions = CompletionBroker.GetSessions(wpfTextView);
            foreach (var session in sessions)
            {
                session.Commit();
            }
        }

        public void TriggerCompletion(crTextView textView)
        {
            var visualTextView = textView as CRTextView;
            if (visualTextView == null)
                return;

            var wpfTextView = visualTextView.VisualStudioWpfTextView;
            if (wpfTextView == null)
                return;

            // Maps the caret down to the first buffer whose content type is not "projection",
            // using predecessor affinity at boundaries. The result is null when no such buffer
            // exists.
            var point = wpfTextView.Caret.Position.Point.GetPoint(textBuffer => !textBuffer.ContentType.IsOfType("projection"), PositionAffinity.Predecessor);
            if (point == null)
                return;

            // The positive tracking point moves forward when text is inserted at its position, and
            // passing true asks the broker to track the caret.
            CompletionBroker.TriggerCompletion(
                visualTextView.VisualStudioWpfTextView,
                point.Value.Snapshot.CreateTrackingPoint(point.Value.Position, PointTrackingMode.Positive),
                true);
        }

        /// <summary>
        /// Moves the caret up one line and back down without extending the selection, which usually
        /// returns it to its starting line; on the first line the up move does nothing, so the down
        /// move leaves the caret one line lower.
        /// </summary>
        public void MoveCaretLineUpDown(crTextView textView)
        {
            var visualTextView = textView as CRTextView;
            if (visualTextView == null)
                return;

            if (EditorOperationsFactory == null)
                return;

            IEditorOperations editorOperations = EditorOperationsFactory.GetEditorOperations(visualTextView.VisualStudioWpfTextView);
            if (editorOperations != null)
            {
                editorOperations.MoveLineUp(false);
                editorOperations.MoveLineDown(false);
            }
        }

        /// <summary>
        /// Uses only the controller check, so it can report a session that the broker and the
        /// tracked session do not show.
        /// </summary>
        public bool IsCompletionCalculating()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return false;

            return CheckActiveCompletionSessionViaController_HACK(textView);
        }

        /// <summary>
        /// Stops the session through the controller on the active view's buffer; it does nothing
        /// when there is no active view or no controller.
        /// </summary>
        public void DismissCalculatingCompletion()
        {
            var textView = GetActiveWpfTextView();
            if (textView == null)
                return;

            var controller = GetRoslynCompletionController(textView);
            if (controller == null)
                return;

            RoslynServiceUtils.StopActiveCompletionSession(controller);
        }

        #endregion

        /// <summary>
        /// Hooks Closed first, then removes any existing handler before adding one, so a second
        /// notification for the same view still leaves a single registration in the manager.
        /// </summary>
        public void TextViewCreated(IWpfTextView textView)
        {
            IWpfTextView wpfTextView = textView;
            if (wpfTextView == null)
                return;

            HookWpfTextViewEvents(wpfTextView);

            var manager = ManagerProvider.GetManager();
            if (manager != null)
            {
                manager.RemoveSessionStackHandler(wpfTextView);
                manager.AddSessionStackHandler(wpfTextView);
            }
        }

        /// <summary>
        /// Intentionally empty; all per-view setup happens in the WPF TextViewCreated callback.
        /// </summary>
        public void VsTextViewCreated(Microsoft.VisualStudio.TextManager.Interop.IVsTextView textViewAdapter)
        {
        }
    }
}
