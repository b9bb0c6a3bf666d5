/*
 * Shows smart-tag items as a Visual Studio smart-tag session over the region tag, code element or
 * selection at the caret. When an existing Visual Studio session already covers that place, the
 * items are instead added as sub-items to that session's context menu. ShowSmartTag finds the WPF
 * view and broker, takes its span from GetSmartTagSessionSpan and GetContextSpan, and starts a
 * collapsed session that the View.ShowSmartTag command expands. State, dismissal and
 * menu-visibility handlers start and stop a keyboard-focus monitor and keep the cached sessions
 * current. Hide and Dispose undo the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DevExpress.CodeRush.SmartTags;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MefComponents.Helpers;
using DevExpress.ZenmeRix.Wpf;

using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

using Reflection = System.Reflection;

using VS = DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents.SmartTags
{
    /// <summary>
    /// Keeps at most one session of its own and one hooked Visual Studio session in its fields at a
    /// time. Hide releases the first and ClearVSSmartTagSession the second.
    /// </summary>
    public class VisualStudioSmartTagManager : VS.ISmartTagManager
    {
        public event EventHandler Accepted;
        /// <summary>
        /// Session created and started by ShowSmartTag; it is non-null until Hide or its own
        /// dismissal clears it.
        /// </summary>
        private ISmartTagSession _SmartTagSession;
        /// <summary>
        /// Broker taken from the last ShowSmartTag; once Hide sets it to null, Visible reports
        /// false.
        /// </summary>
        private ISmartTagBroker _SmartTagBroker;
        /// <summary>
        /// View cached by ShowSmartTag, which Visible passes to the broker.
        /// </summary>
        private ITextView _TextView;
        /// <summary>
        /// Created once per manager. Its GetQuickFixes requests are answered by ehGetQuickFixes,
        /// and Dispose detaches, disposes and nulls it.
        /// </summary>
        private IVBQuickFixAggregator _VBQuickFixAggregator;
        /// <summary>
        /// Replaced for each started or hooked session. It is started when a session expands and
        /// stopped when the session collapses, turns intermediate or is dismissed.
        /// </summary>
        private ContextMenuItemKeyboardFocusMonitor _FocusMonitor;
        /// <summary>
        /// Visual Studio session that already covered the target; the items go into its context
        /// menu instead of a session of this manager.
        /// </summary>
        private ISmartTagSession _VSSmartTagSession;

        public VisualStudioSmartTagManager()
        {
            _VBQuickFixAggregator = DevExpress.CodeRush.VSCore.Manager.CreateVBQuickFixAggregator();
            _VBQuickFixAggregator.GetQuickFixes += ehGetQuickFixes;
        }

        /// <summary>
        /// A null view, null or empty items, or a missing WPF view, buffer or broker returns before
        /// any state changes. Otherwise the view is cached and the aggregator registered, and then
        /// either the covering session is hooked or a new session is started.
        /// </summary>
        public void ShowSmartTag(VS.TextView view, VS.ISmartTagItem[] items)
        {
            if (view == null || items == null || items.Length == 0)
                return;

            ITextView textView = new TextViewHelper().GetTextView(view);
            if (textView == null)
                return;

            if (textView.TextBuffer == null)
                return;

            // use the VS SmartTag broker (if any) rather than our own
            _SmartTagBroker = VisualStudioServices.SmartTagBroker;
            if (_SmartTagBroker == null)
                return;

            _TextView = textView;

            if (_VBQuickFixAggregator != null)
                _VBQuickFixAggregator.Register();

            ITrackingPoint triggerPoint;
            ISmartTagSession vsSmartTagSession;
            ITrackingSpan span = GetSmartTagSessionSpan(view, textView, out triggerPoint, out vsSmartTagSession);
            // A null span has two causes: the tip window is active, or an existing session covers
            // the target. Only the second returns a session to hook, and in both cases no new
            // session is created.
            if ((span == null) || (triggerPoint == null))
            {
                if (vsSmartTagSession != null)
                    HookVSSmartTagSession(vsSmartTagSession);
                return;
            }

            // Created collapsed; ehCommandExecuted expands it when the View.ShowSmartTag command
            // runs.
            _SmartTagSession = _SmartTagBroker.CreateSmartTagSession(textView, SmartTagType.Factoid, triggerPoint, SmartTagState.Collapsed);
            _SmartTagSession.Dismissed += ehSmartTagSessionDismissed;
            _SmartTagSession.StateChanged += ehSmartTagSessionStateChanged;

            // Subscribed on every successful show; Hide removes it together with the session
            // handlers.
            VS.EventNexus.CommandExecuted += ehCommandExecuted;

            _FocusMonitor = new ContextMenuItemKeyboardFocusMonitor();

            // The applicability span and the tag span are the same, and the span is also stored
            // under the "applicability" property key so it can be read back from the session's
            // properties.
            _SmartTagSession.ApplicableToSpan = span;
            _SmartTagSession.TagSpan = span;
            _SmartTagSession.Properties.AddProperty("applicability", span);
            _SmartTagSession.State = SmartTagState.Collapsed;
            _SmartTagSession.Start();
        }

        /// <summary>
        /// Reacts only to View.ShowSmartTag and expands the session unless it is already expanded.
        /// If the session has been cleared, the handler unsubscribes itself on the first such
        /// command.
        /// </summary>
        private void ehCommandExecuted(VS.CommandExecutedEventArgs ea)
        {
            if (ea.CommandName != "View.ShowSmartTag")
                return;

            if (_SmartTagSession == null)
            {
                VS.EventNexus.CommandExecuted -= ehCommandExecuted;
                return;
            }

            if (_SmartTagSession.State != SmartTagState.Expanded)
            {
                _SmartTagSession.State = SmartTagState.Expanded;
            }
        }

        /// <summary>
        /// Always false; this manager does not track whether a menu is open.
        /// </summary>
        public bool MenuActive
        {
            get { return false; }
        }

        /// <summary>
        /// Hooks a session owned by Visual Studio. If its context menu is already visible, the
        /// items are added at once and focus monitoring starts. Otherwise the items are added when
        /// the session expands and its menu becomes visible (ehVSSession_StateChanged).
        /// </summary>
        private void HookVSSmartTagSession(ISmartTagSession vsSmartTagSession)
        {
            if (vsSmartTagSession == null)
                return;

            _VSSmartTagSession = vsSmartTagSession;
            _VSSmartTagSession.Dismissed += ehVSSession_Dismissed;
            _VSSmartTagSession.StateChanged += ehVSSession_StateChanged;

            _FocusMonitor = new ContextMenuItemKeyboardFocusMonitor();

            var contextMenu = GetVSSmartTagContextMenu(_VSSmartTagSession);
            if (SubItemsAdded(contextMenu))
            {
                if (_FocusMonitor != null)
                {
                    _FocusMonitor.Start();
                }
            }
        }

        /// <summary>
        /// Returns true once the menu is visible and the actions were fetched, even when there are
        /// none to add. Returns false when no session is hooked, the menu is missing or hidden, or
        /// an exception is thrown, which is logged and not rethrown.
        /// </summary>
        private bool SubItemsAdded(ContextMenu contextMenu)
        {
            try
            {
                if (_VSSmartTagSession == null || contextMenu == null || !contextMenu.IsVisible)
                    return false;

                var smartTagActions = ZenmeRixSmartTagSource.GetSmartTagActionsSet(_VSSmartTagSession.TextView as IWpfTextView);
                if (smartTagActions != null)
                {
                    SmartTagSubMenu.AddSubItems(contextMenu.Items, smartTagActions, true, true);
                }

                return true;

            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
                return false;
            }
        }

        /// <summary>
        /// Reaches the menu through two non-public instance fields by reflection: the presenter's
        /// _smartTagPopup, then that popup's _btnSmartTag button. It returns the button's context
        /// menu. Any link that is missing or of another type yields null, and the callers then add
        /// no items.
        /// </summary>
        public static ContextMenu GetVSSmartTagContextMenu(ISmartTagSession session)
        {
            if (session == null)
                return null;

            var presenter = session.Presenter;
            if (presenter == null)
                return null;

            Reflection.FieldInfo info = presenter.GetType().GetField(@"_smartTagPopup", Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance);
            if (info == null) return null;
            object pop = info.GetValue(presenter);
            if (pop == null) return null;

            info = pop.GetType().GetField(@"_btnSmartTag", Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance);
            if (info == null) return null;
            Button btn = info.GetValue(pop) as Button;
            if (btn == null) return null;

            return btn.ContextMenu;
        }

        /// <summary>
        /// Unsubscribes from the hooked session and forgets it; when none is hooked it does
        /// nothing, so a second call has no effect.
        /// </summary>
        private void ClearVSSmartTagSession()
        {
            if (_VSSmartTagSession == null)
                return;

            _VSSmartTagSession.Dismissed -= ehVSSession_Dismissed;
            _VSSmartTagSession.StateChanged -= ehVSSession_StateChanged;
            _VSSmartTagSession = null;
        }

        /// <summary>
        /// Returns the tracking span for a new session and its trigger point. It returns null when
        /// the buffer is missing, the IntelliSense engine is not a WpfIntellisenseEngine, the tip
        /// window is active, or an existing session covers the target; in that last case the
        /// session is handed back through vsSmartTagSession. Both out values are cleared first, so
        /// every early return leaves them defined.
        /// </summary>
        private ITrackingSpan GetSmartTagSessionSpan(VS.TextView view, ITextView textView, out ITrackingPoint triggerPoint, out ISmartTagSession vsSmartTagSession)
        {
            vsSmartTagSession = null;
            triggerPoint = null;

            ITextBuffer textBuffer = textView.TextBuffer;
            if (textBuffer == null)
                return null;

            WpfIntellisenseEngine intellisenseEngine = VS.CodeRush.Windows.IntellisenseEngine as WpfIntellisenseEngine;
            if ((intellisenseEngine == null) || intellisenseEngine.IsTipWindowActive)
                return null;

            ITrackingSpan smartTagSessionSpan;
            // An empty range from GetContextSpan means no element, tag or selection to cover,
            // which sends the code to the caret branch.
            SourceRange range = GetContextSpan(view);
            if (range.IsEmpty)
            {
                // no context range, just use the caret position
                triggerPoint = GetSmartTagPoint(textView, textBuffer);
                SnapshotPoint point = triggerPoint.GetPoint(textBuffer.CurrentSnapshot);

                // check the VS SmartTag manager, if it is active at this point in the buffer, we return null below
                foreach (ISmartTagSession session in intellisenseEngine.GetSmartTagSessions(textView as IWpfTextView))
                {
                    SnapshotSpan span = session.ApplicableToSpan.GetSpan(textBuffer.CurrentSnapshot);
                    // In this branch it is enough for an existing session to contain the caret
                    // point; in the selection branch below, it must contain the whole span.
                    if (span.Contains(point))
                    {
                        vsSmartTagSession = session;
                        return null;
                    }
                }

                // Covers a single character at the caret, for example offset 10 gives the span
                // 10..11; at the end of the buffer the span is empty.
                smartTagSessionSpan = textBuffer.CurrentSnapshot.CreateTrackingSpan(new Span(point.Position, Math.Min(1, textBuffer.CurrentSnapshot.Length - point.Position)), SpanTrackingMode.EdgeInclusive);
            }
            else
            {
                // block selection
                // use the same span so it highlights as expected
                SnapshotSpan span = SourceRangeConverter.GetSnapshotSpan(textBuffer.CurrentSnapshot, range);
                // Positive tracking moves the trigger point past text inserted exactly at it.
                triggerPoint = textBuffer.CurrentSnapshot.CreateTrackingPoint(span.Start.Position, PointTrackingMode.Positive);

                // check the VS SmartTag manager, if it is active at this point in the buffer, we return null below
                foreach (ISmartTagSession session in intellisenseEngine.GetSmartTagSessions(textView as IWpfTextView))
                {
                    if (session.ApplicableToSpan.GetSpan(textBuffer.CurrentSnapshot).Contains(span))
                    {
                        vsSmartTagSession = session;
                        return null;
                    }
                }

                // EdgeInclusive lets the span grow when text is typed at either end.
                smartTagSessionSpan = textBuffer.CurrentSnapshot.CreateTrackingSpan(span.Span, SpanTrackingMode.EdgeInclusive);
            }

            return smartTagSessionSpan;
        }

        /// <summary>
        /// Picks what the smart tag covers. With no selection this is a region start or end tag
        /// under the caret, else the active element's name or range. With a selection it is the
        /// selection's logical range. A result spanning several lines is cut to one visible line or
        /// made empty, and an empty result makes the caller fall back to the caret position.
        /// </summary>
        private SourceRange GetContextSpan(VS.TextView textView)
        {
            SourceRange range = SourceRange.Empty;
            VS.TextDocument document = textView.TextDocument;
            if (textView.Selection.Exists == false)
            {
                // Check to see if we're inside the active region (#region or #pragma)
                RegionDirective activeRegion = VS.CodeRush.Source.ActiveRegion;
                if (activeRegion != null)
                {
                    // check start tag
                    int tokenLength = activeRegion.NameRange.End.Offset - activeRegion.StartOffset;
                    SourceRange tagRange = new SourceRange(activeRegion.Range.Start, activeRegion.Range.Start.OffsetPoint(0, tokenLength));
                    SourcePoint caretPoint = textView.Caret.SourcePoint;
                    if (tagRange.Contains(caretPoint))
                        return tagRange;

                    // check end tag
                    SourcePoint endPoint = activeRegion.Range.End.OffsetPoint(0, -activeRegion.EndTokenLength);
                    SourceRange endTagRange = new SourceRange(endPoint, activeRegion.Range.End);
                    if (endTagRange.Contains(caretPoint))
                        return endTagRange;
                }

                // Reached when the caret is on neither tag of the region, or when no region is
                // active.
                LanguageElement element = VS.CodeRush.Source.Active;
                if (element == null)
                    return range;

                LanguageElementType activeType = element.ElementType;

                // Get the parent property if caret is a getter/setter
                switch (activeType)
                {
                    case LanguageElementType.Getter:
                    case LanguageElementType.Setter:
                    case LanguageElementType.PropertyReference:
                        element = element.GetParentProperty();
                        break;

                    // Cast from event getter/accessor to event
                    case LanguageElementType.Accessor:
                    case LanguageElementType.AccessorList:
                    case LanguageElementType.EventRaise:
                        element = element.GetParentEvent();
                        break;
                }

                // When no parent is found in the switch above, no range is returned.
                if (element == null)
                    return range;

                switch (element.ElementType)
                {
                    case LanguageElementType.Class:
                    case LanguageElementType.Struct:
                    case LanguageElementType.Interface:
                    case LanguageElementType.Enum:
                    case LanguageElementType.Delegate:
                    case LanguageElementType.Method:
                    case LanguageElementType.Property:
                    case LanguageElementType.Event:
                    case LanguageElementType.NamespaceReference:
                    case LanguageElementType.MethodReference:
                    case LanguageElementType.EventReference:
                        // Declarations and these references are covered by their name only, not
                        // their whole body.
                        range = element.NameRange;
                        break;

                    case LanguageElementType.Annotation:
                        {
                            SourceRange elementRange = element.Range;
                            if (elementRange.Height == 1)
                            {
                                // If on a single line, underline a specific portion of the annotation, instead of the whole thing
                                string text = document.GetText(element.Range);
                                string match = element.Name;
                                if (VS.CodeRush.StrUtil.IsNullOrEmpty(match) == false)
                                {
                                    // Uses the first occurrence of the name in the annotation
                                    // text; if the name is not found, the whole annotation range
                                    // is used below.
                                    int start = text.IndexOf(match);
                                    if (start >= 0)
                                    {
                                        int line = element.Range.Start.Line;
                                        // The index is relative to the annotation's start column;
                                        // for example a name found at index 5 with length 3 in an
                                        // annotation starting at column 1 gives columns 6 to 9.
                                        int column = element.Range.Start.Offset + start;
                                        range = new SourceRange(line, column, line, column + match.Length);
                                    }
                                }
                            }

                            if (range.IsEmpty)
                                range = element.Range;
                        }
                        break;

                    default:
                        range = element.Range;
                        break;
                }

                if (range.Height > 1)
                {
                    int lineNo = range.Start.Line;
                    if (textView.Lines.IsVisible(lineNo))
                        range = new SourceRange(lineNo, range.Start.Offset, lineNo, textView.LengthOfLine(lineNo));
                    else
                        range = SourceRange.Empty;
                }
            }
            else
            {
                range = textView.Selection.LogicalRange;
                if (range.Height > 1)
                {
                    // Block selects the last visible line inside the selection
                    int firstSelectedLineNo = range.Start.Line;
                    // Converts the view's left display column on the first selected line into a
                    // character offset; the single-line block starts there.
                    int charOffset = document.TabColumnToOffset(firstSelectedLineNo, textView.GetDisplayLeftColumn(firstSelectedLineNo));
                    int lastSelectedLineNo = range.End.Line;
                    // When the selection ends exactly at that offset, its last line has no
                    // selected text to the right of the block start.
                    if (range.End.Offset == charOffset)
                        lastSelectedLineNo--;	// too confusing to display it in this case

                    // Searches upward from the last selected line for a visible one. If none is
                    // visible, the full multi-line selection range is returned unchanged.
                    for (int lineNo = lastSelectedLineNo; lineNo >= firstSelectedLineNo; lineNo--)
                    {
                        if (textView.Lines.IsVisible(lineNo))
                        {
                            range = new SourceRange(lineNo, charOffset, lineNo, textView.LengthOfLine(lineNo));
                            break;
                        }
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Takes the caret's position in the view's buffer and tracks it in the current snapshot.
        /// </summary>
        private static ITrackingPoint GetSmartTagPoint(ITextView textView, ITextBuffer textBuffer)
        {
            int position = textView.Caret.Position.BufferPosition.Position;
            return textBuffer.CurrentSnapshot.CreateTrackingPoint(position, PointTrackingMode.Positive);
        }

        protected virtual void OnAccepted()
        {
            if (Accepted != null)
                Accepted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hides this manager's session, releases the hooked session, and detaches and disposes the
        /// aggregator. Because the field becomes null, a later ShowSmartTag skips registration.
        /// </summary>
        public void Dispose()
        {
            Hide();

            ClearVSSmartTagSession();

            if (_VBQuickFixAggregator != null)
            {
                _VBQuickFixAggregator.GetQuickFixes -= ehGetQuickFixes;
                ((IDisposable)_VBQuickFixAggregator).Dispose();
                _VBQuickFixAggregator = null;
            }
        }

        /// <summary>
        /// Releases only this manager's own session and the focus monitor; the hooked Visual Studio
        /// session stays attached. Clearing the broker makes Visible false.
        /// </summary>
        public void Hide()
        {
            if (_FocusMonitor != null)
            {
                _FocusMonitor.Stop();
                _FocusMonitor = null;
            }

            if (_SmartTagSession != null)
            {
                // Handlers are detached before Dismiss, so ehSmartTagSessionDismissed does not run
                // Hide again during this call.
                _SmartTagSession.Dismissed -= ehSmartTagSessionDismissed;
                _SmartTagSession.StateChanged -= ehSmartTagSessionStateChanged;
                _SmartTagSession.Dismiss();
                _SmartTagSession = null;

                VS.EventNexus.CommandExecuted -= ehCommandExecuted;
            }

            _SmartTagBroker = null;
        }

        public void Show(VS.TextView view, VS.GetSmartTagProvidersHandler providersHandler)
        {
            // Providers are fetched at call time, so each Show sees the handler's current list.
            VS.SmartTagProviderBase[] providers = providersHandler();
            Show(view, providers);
        }

        public void Show(VS.TextView view, VS.SmartTagProviderBase[] providers)
        {
            VS.ISmartTagItem[] items = GetSmartTagItems(providers);
            ShowSmartTag(view, items);
        }

        /// <summary>
        /// Joins each provider's items in provider order and skips null or empty arrays. If no
        /// provider returns items, the result is empty and ShowSmartTag returns without doing
        /// anything.
        /// </summary>
        private VS.ISmartTagItem[] GetSmartTagItems(VS.SmartTagProviderBase[] providers)
        {
            List<VS.ISmartTagItem> list = new List<VS.ISmartTagItem>();
            foreach (VS.SmartTagProviderBase provider in providers)
            {
                VS.ISmartTagItem[] items = provider.GetItems();
                if ((items != null) && (items.Length > 0))
                    list.AddRange(items);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Asks the broker whether any smart tag is active on the cached view, which can also count
        /// sessions this manager did not create.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (_SmartTagBroker == null)
                    return false;

                return _SmartTagBroker.IsSmartTagActive(_TextView);
            }
        }

        /// <summary>
        /// For the hooked session, expansion is the point at which its context menu exists, so the
        /// visibility handler is attached then. The items are added each time the menu becomes
        /// visible. Exceptions are logged and not rethrown.
        /// </summary>
        private void ehVSSession_StateChanged(object sender, EventArgs e)
        {
            var smartTagSession = sender as ISmartTagSession;
            if (smartTagSession == null)
                return;

            try
            {
                var state = smartTagSession.State;
                if (state == SmartTagState.Expanded)
                {
                    var contextMenu = GetVSSmartTagContextMenu(smartTagSession);
                    if (contextMenu == null)
                        return;

                    // The handler is removed before it is added, so repeated expansions attach it
                    // only once.
                    contextMenu.IsVisibleChanged -= ehContextMenuIsVisibleChanged;
                    contextMenu.IsVisibleChanged += ehContextMenuIsVisibleChanged;

                    if (_FocusMonitor != null)
                    {
                        _FocusMonitor.Start();
                    }

                }
                else if (state == SmartTagState.Collapsed || state == SmartTagState.Intermediate)
                {
                    if (_FocusMonitor != null)
                    {
                        _FocusMonitor.Stop();
                    }
                }

            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
            }
        }

        /// <summary>
        /// Fires both when the menu shows and when it hides; SubItemsAdded returns early for the
        /// hidden case.
        /// </summary>
        private void ehContextMenuIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SubItemsAdded(sender as ContextMenu);
        }

        /// <summary>
        /// Clearing first stops further state events from that session reaching this manager. The
        /// monitor is then dropped, and the next show or hook creates a new one.
        /// </summary>
        private void ehVSSession_Dismissed(object sender, EventArgs e)
        {
            ClearVSSmartTagSession();

            if (_FocusMonitor != null)
            {
                _FocusMonitor.Stop();
            }
            _FocusMonitor = null;
        }

        /// <summary>
        /// Mirrors the hooked-session handler for this manager's own session, without the
        /// context-menu work; errors are logged.
        /// </summary>
        private void ehSmartTagSessionStateChanged(object sender, EventArgs e)
        {
            ISmartTagSession session = sender as ISmartTagSession;
            if (session == null)
                return;

            try
            {
                var state = session.State;
                if (state == SmartTagState.Expanded)
                {
                    if (_FocusMonitor != null)
                    {
                        _FocusMonitor.Start();
                    }

                }
                else if (state == SmartTagState.Collapsed || state == SmartTagState.Intermediate)
                {
                    if (_FocusMonitor != null)
                    {
                        _FocusMonitor.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
            }
        }

        /// <summary>
        /// When the session closes itself, Hide runs the same cleanup as an explicit hide. The null
        /// check skips this once Hide has already cleared the field.
        /// </summary>
        private void ehSmartTagSessionDismissed(object sender, EventArgs e)
        {
            if (_SmartTagSession != null)
            {
                Hide();
            }
        }

        /// <summary>
        /// Answers the aggregator with the actions for the active document's active view. A missing
        /// document, an inactive or missing view, or a view that is not a WPF view leaves
        /// ea.QuickFixes unchanged.
        /// </summary>
        private void ehGetQuickFixes(object sender, GetQuickFixesEventArgs ea)
        {
            var activeTextDocument = VS.CodeRush.Documents.ActiveTextDocument;
            if (activeTextDocument == null)
                return;

            var textView = activeTextDocument.ActiveView;
            if (textView == null || !textView.IsActive)
                return;

            var wpfTextView = TextViewHelper.Instance.GetTextView(textView) as IWpfTextView;
            if (wpfTextView == null)
                return;

            ea.QuickFixes = ZenmeRixSmartTagSource.GetSmartTagActions(wpfTextView, true);
        }
    }
}
