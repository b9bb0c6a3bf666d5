/*
 * Connects the Visual Studio editor's intellisense session stacks to CodeRush engine state. Each
 * registered text view gets a SessionStackHandler that watches its stack's session collection and
 * tracks the top completion, quick-info or signature-help session. The handler writes flags and
 * screen rectangles back into the engine, whose setters raise EventNexus activation events when a
 * value actually changes. Completion commits are turned into CodeRush commit event arguments.
 * Public queries look up the handler of the active document's view, so a view must pass through
 * RegisterView before its sessions are seen, and Unload closes every handler and leaves the
 * handler map null.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;

using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Utilities;
using DevExpress.ZenmeRix.Wpf;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Internal;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Reflection;
using System.Collections.Specialized;
using System.Windows.Controls;
using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;
using CompletionSet = Microsoft.VisualStudio.Language.Intellisense.CompletionSet;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
namespace DevExpress.ZenmeRix.MefComponents {
  internal class WpfIntellisenseEngine : IIntellisenseEngine {
    /// <summary>
    /// Source of the per-view session stacks; when it is null, GetIIntellisenseSessionStack returns
    /// null and RegisterView does nothing.
    /// </summary>
    IIntellisenseSessionStackMapService _IntellisenseService;
    /// <summary>
    /// One handler per registered view, keyed by the editor view. Entries are added by
    /// RegisterIntellisenseStuff and removed by RemoveSessionStackHandler and Unload.
    /// </summary>
    Dictionary<ITextView, SessionStackHandler> _Handlers;

    public WpfIntellisenseEngine(IIntellisenseSessionStackMapService service) {
      _IntellisenseService = service;
      _Handlers = new Dictionary<ITextView, SessionStackHandler>();
    }
    IIntellisenseSessionStack GetIIntellisenseSessionStack(ITextView view) {
      if (view == null || _IntellisenseService == null)
        return null;
      return _IntellisenseService.GetStackForTextView(view);
    }
    /// <summary>
    /// Closes the handler before removing the entry, so its event subscriptions are dropped along
    /// with the map entry. Removing a view that was never registered does nothing.
    /// </summary>
    void RemoveSessionStackHandler(ITextView view) {
      SessionStackHandler handler = GetSessionStackHandler(view);
      if (handler != null)
        handler.Close();
      _Handlers.Remove(view);
    }
    /// <summary>
    /// A view with no session stack is not registered at all.
    /// </summary>
    void RegisterIntellisenseStuff(ITextView view) {
      IIntellisenseSessionStack iIntellisense = GetIIntellisenseSessionStack(view);
      if (iIntellisense == null)
        return;
      // Removes any existing handler first, because Dictionary.Add throws on a duplicate key. This
      // also keeps a re-registered view from ending up with two handlers subscribed to the same
      // stack.
      RemoveSessionStackHandler(view);
      _Handlers.Add(view, new SessionStackHandler(this, iIntellisense));
    }
    SessionStackHandler GetActiveSessionStackHandler() {
      IWpfTextView view = GetActiveTextView();
      if (view == null)
        return null;
      return GetSessionStackHandler(view);
    }
    /// <summary>
    /// Returns null whenever no view has been registered, even if a document is active. This makes
    /// every active-view query cheap and harmless before registration.
    /// </summary>
    IWpfTextView GetActiveTextView() {
      if (_Handlers == null || _Handlers.Count == 0)
        return null;
      TextDocument activeDoc = DevExpress.CodeRush.Core.CodeRush.Documents.ActiveTextDocument;
      if (activeDoc == null) return null;
      TextView view = activeDoc.ActiveView;
      if (view == null) return null;

      // Maps the CodeRush view to its editor view. The result may belong to a view that has no
      // handler, and callers check for that separately.
      return TextViewServices.GetTextView(view);
    }

    /// <summary>
    /// The filter text is whatever the applicable-to span currently covers in the buffer's latest
    /// snapshot, which is the text typed so far for the completion.
    /// </summary>
    string GetFilterText(IWpfTextView wpfTextView, ITrackingSpan applicableTo) {
      if (wpfTextView == null || wpfTextView.TextBuffer == null || wpfTextView.TextBuffer.CurrentSnapshot == null)
        return null;
      if (applicableTo == null)
        return null;
      return applicableTo.GetText(wpfTextView.TextBuffer.CurrentSnapshot);
    }
    bool StartsWith(string completionText, string filterText) {
      if (completionText == null || filterText == null)
        return false;
      return completionText.StartsWith(filterText);
    }
    /// <summary>
    /// Matches when each filter character is upper case and the characters occur in order in the
    /// completion text. Filter "SB" against "StringBuilder" finds 'S' at index 0, resumes the
    /// search at index 1 and finds 'B' at index 6, so the result is true. "Sb" fails on the
    /// lower-case 'b', and an empty filter returns true because the loop never runs.
    /// </summary>
    bool HasCamelCaseMatch(string completionText, string filterText) {
      if (completionText == null || filterText == null)
        return false;
      int filterIndex = 0;
      int completionIndex = 0;
      // The completion index advances together with the filter index, so each later filter
      // character is searched for only after the previous match.
      for ( ; filterIndex < filterText.Length; filterIndex++, completionIndex++) {
        if (filterIndex >= filterText.Length)
          return false;
        char filterChar = filterText[filterIndex];
        if (!Char.IsUpper(filterChar))
          return false;

        for (; completionIndex < completionText.Length; completionIndex++) {
          if (completionText[completionIndex] == filterChar)
            break;
        }

        if (completionIndex >= completionText.Length)
          return false;
      }
      return true;
    }

    SessionStackHandler GetSessionStackHandler(ITextView view) {
      if (!_Handlers.ContainsKey(view))
        return null;
      return _Handlers[view];
    }

    /// <summary>
    /// Attaches a session stack handler to the view, replacing any existing one.
    /// </summary>
    public void RegisterView(ITextView view) {
      RegisterIntellisenseStuff(view);
    }
    public void UnRegisterView(ITextView view) {
      RemoveSessionStackHandler(view);
    }
    /// <summary>
    /// Closes each handler and then drops the map entirely.
    /// </summary>
    public void Unload() {
      if (_Handlers != null) {
        foreach (var item in _Handlers) {
          SessionStackHandler handler = item.Value;
          if (handler != null)
            handler.Close();
        }
        _Handlers.Clear();
        _Handlers = null;
      }
    }

    /// <summary>
    /// Unlike most queries here, this one checks the given view rather than the active document's
    /// view.
    /// </summary>
    public bool HasSelectedCompletionSet(TextView textView) {
      IWpfTextView wpfTextView = TextViewServices.GetTextView(textView);
      if(wpfTextView == null)
        return false;
      SessionStackHandler handler = GetSessionStackHandler(wpfTextView);
      if (handler == null)
        return false;
      return handler.HasSelectedCompletionSet;
    }
    public void CommitCompletionSession() {
      SessionStackHandler handler = GetActiveSessionStackHandler();
      if (handler == null)
        return;
      handler.CommitCompletionSession();
    }
    /// <summary>
    /// True only for a started, undismissed top completion session whose selected set has a fully
    /// selected completion, and only if that completion's display text matches the currently typed
    /// text by prefix or by upper-case initials. Any missing link in the chain yields false.
    /// </summary>
    public bool HasSelectedCompletion() {
      IWpfTextView wpfTextView = GetActiveTextView();
      if (wpfTextView == null)
        return false;
      SessionStackHandler handler = GetSessionStackHandler(wpfTextView);
      if (handler == null)
        return false;

      ICompletionSession session = handler.CompletionSession;
      if (session == null)
        return false;
      if (!session.IsStarted || session.IsDismissed)
        return false;
      if (session.SelectedCompletionSet == null || session.SelectedCompletionSet.SelectionStatus == null || session.SelectedCompletionSet.SelectionStatus.Completion == null)
        return false;
      if (!session.SelectedCompletionSet.SelectionStatus.IsSelected)
        return false;
      
      string filterText = GetFilterText(wpfTextView, session.SelectedCompletionSet.ApplicableTo);
      if (filterText == null)
        return false;
      
      string completionText = session.SelectedCompletionSet.SelectionStatus.Completion.DisplayText;
      if (string.IsNullOrEmpty(completionText))
        return false;

      // With filter "SB", "SByte" matches by prefix and "StringBuilder" matches by initials. With
      // filter "sb", neither matches: the prefix comparison fails, and the initials check rejects
      // lower-case filter characters.
      return StartsWith(completionText, filterText) || HasCamelCaseMatch(completionText, filterText);
    }
    public void CollapseAllSessions() {
      SessionStackHandler handler = GetActiveSessionStackHandler();
      if (handler == null)
        return;
      handler.CollapseAllSessions();
    }

    /// <summary>
    /// Backing field for the completion-presenter-visible flag, written by SessionStackHandler as
    /// presenters change and sessions are dismissed.
    /// </summary>
    bool _IsIntellisenseActive;
    public bool IsIntellisenseActive {
      get { return _IsIntellisenseActive; }
      // Raises activation and deactivation events only on a real transition, so repeated writes of
      // the same value stay silent.
      set {
        if (_IsIntellisenseActive == value)
          return;
        _IsIntellisenseActive = value;
        if (_IsIntellisenseActive)
          EventNexus.OnIntellisenseActivated();
        else
          EventNexus.OnIntellisenseDeactivated();
      }
    }

    Rect _IntellisenseRect;
    public Rect IntellisenseRect {
      // The stored rectangle is hidden while intellisense is inactive, so readers get Rect.Empty
      // rather than the position of a closed popup.
      get { return IsIntellisenseActive ? _IntellisenseRect : Rect.Empty; }
      set { _IntellisenseRect = value; }
    }

    bool _IsAnyIntellisenseSessionActive;
    /// <summary>
    /// Set after every change to a handler's stack collection. Unlike the other flags, it raises no
    /// event.
    /// </summary>
    public bool IsAnyIntellisenseSessionActive {
      get { return _IsAnyIntellisenseSessionActive; }
      set {
        if (_IsAnyIntellisenseSessionActive == value)
          return;
        _IsAnyIntellisenseSessionActive = value;
      }
    }

    bool _IsTipWindowActive;
    /// <summary>
    /// Screen rectangle of the current quick-info popup, filled in when the popup opens and reset
    /// to Rect.Empty when the quick-info session is dismissed.
    /// </summary>
    Rect _ActiveTipWindowRect = Rect.Empty;
    public bool IsTipWindowActive {
      get { return _IsTipWindowActive; }
      set {
        if (_IsTipWindowActive == value)
          return;
        _IsTipWindowActive = value;
        if (_IsTipWindowActive)
          EventNexus.OnTipWindowActivated();
        else
          EventNexus.OnTipWindowDeactivated();
      }
    }

    /// <summary>
    /// True when any session on the active view's stack is a smart-tag session in the Expanded
    /// state.
    /// </summary>
    public bool SmartTagSessionActive {
      get {
        SessionStackHandler handler = GetActiveSessionStackHandler();
        if (handler == null)
          return false;
        return handler.SmartTagSessionActive;
      }
    }
    public Rect ActiveTipWindowRect {
      get { return _ActiveTipWindowRect; }
      internal set { _ActiveTipWindowRect = value; }
    }

    /// <summary>
    /// An iterator, so the null and registration checks run on the first enumeration rather than
    /// when the method is called. A view without a handler yields an empty sequence.
    /// </summary>
    internal IEnumerable<ISmartTagSession> GetSmartTagSessions(IWpfTextView wpfTextView) {
      if (wpfTextView != null && _Handlers != null && _Handlers.Count > 0) {
        SessionStackHandler handler = GetSessionStackHandler(wpfTextView);
        if (handler != null)
          foreach (ISmartTagSession smartTagSession in handler.SmartTagSessions)
            yield return smartTagSession;
      }
    }
    #region RegisterSpaceReservationAgent
    /// <summary>
    /// Wraps the CodeRush agent in a DXSpaceReservationAgent bound to the view's space reservation
    /// manager named "DevExpress". This method keeps no reference to the new object.
    /// </summary>
    public void RegisterSpaceRaservationAgent(TextView view, IDXSpaceReservationAgent agent) {
      IWpfTextView wpfTextView = TextViewServices.GetTextView(view);
      if (wpfTextView == null)
        return;
      ISpaceReservationManager manager = wpfTextView.GetSpaceReservationManager("DevExpress");
      if (manager == null)
        return;
      new DXSpaceReservationAgent(agent, manager);
    }
    #endregion RegisterSpaceReservationAgent
    #region CreateIntellisenseSession
    /// <summary>
    /// Starts a completion session at the caret of the active view and tags it with the provider
    /// name.
    /// </summary>
    public void CreateIntellisenseSession(string providerName) {
      ICompletionBroker completionBroker = VisualStudioServices.CompletionBroker;
      if (completionBroker == null)
        return;
      IWpfTextView wpfTextView = GetActiveTextView();
      if (wpfTextView == null || wpfTextView.TextBuffer == null)
        return;
      // Maps the caret down to the first buffer whose content type is not "projection".
      // Predecessor affinity picks the buffer position before the caret at a boundary between
      // buffers.
      SnapshotPoint? point = wpfTextView.Caret.Position.Point.GetPoint(textBuffer => !textBuffer.ContentType.IsOfType("projection"), PositionAffinity.Predecessor);
      if (!point.HasValue)
        return;
      // A Positive tracking point moves forward with text inserted at its position. The final true
      // asks the broker to track the caret.
      ICompletionSession session = completionBroker.CreateCompletionSession(wpfTextView, point.Value.Snapshot.CreateTrackingPoint(point.Value.Position, PointTrackingMode.Positive), true);
      // The provider name goes into the session's property bag before Start, so it is already
      // present when the session starts.
      session.Properties.AddProperty("DxProviderName", providerName);
      session.Start();
    }
    /// <summary>
    /// Builds an editor completion set from a CodeRush one. Each completion is converted in order,
    /// the set's name serves as both moniker and display name, and no completion builders are
    /// supplied.
    /// </summary>
    CompletionSet GetDxCustomVsCompletionSet(CodeRush.Core.CompletionSet completionSet, IWpfTextView textView) {
      if (completionSet == null)
        return null;
      if (textView == null || textView.TextBuffer == null)
        return null;
      List<Microsoft.VisualStudio.Language.Intellisense.Completion> completions = new List<Microsoft.VisualStudio.Language.Intellisense.Completion>();
      for (int i = 0; i < completionSet.Completions.Count; i++)
        completions.Add(IntellisenseHelper.GetVsCompletion(completionSet.Completions[i]));
      ITrackingSpan applicableTo;
      // EdgeInclusive tracking makes the span grow when text is typed at either edge, so it keeps
      // covering the word being completed. The start and end are taken from the CodeRush source
      // range.
      applicableTo = textView.TextBuffer.CurrentSnapshot.CreateTrackingSpan(new SnapshotSpan(
          SourceRangeConverter.GetSnapshotPoint(textView.TextBuffer.CurrentSnapshot, completionSet.ApplicableTo.Start),
          SourceRangeConverter.GetSnapshotPoint(textView.TextBuffer.CurrentSnapshot, completionSet.ApplicableTo.End)),
        SpanTrackingMode.EdgeInclusive);

      return new CompletionSet(completionSet.Name, completionSet.Name, applicableTo, completions, Enumerable.Empty<Microsoft.VisualStudio.Language.Intellisense.Completion>());
    }
    #endregion CreateIntellisenseSession
    /// <summary>
    /// Follows one view's session stack. It remembers the top completion, quick-info or
    /// signature-help session and mirrors its presenter and dismissal state into the owning engine.
    /// It also records the last selected completion, which is reported when the session commits.
    /// </summary>
    class SessionStackHandler {
      WpfIntellisenseEngine _Engine;
      /// <summary>
      /// Last tracked top session, either a completion session or a quick-info or signature-help
      /// session. Which event handlers are attached to it depends on its kind.
      /// </summary>
      IIntellisenseSession _TopSession;
      IIntellisenseSessionStack _Stack;
      Popup _QuickInfoPopup;
      /// <summary>
      /// Most recently selected completion, recorded by ehSelectionStatusChanged and consumed and
      /// cleared by ehCommitted.
      /// </summary>
      Completion _CommitedCompletion;
      /// <summary>
      /// Applicable-to span of the most recently selected completion set, passed on with the commit
      /// and cleared after it.
      /// </summary>
      ITrackingSpan applicableTo;

      /// <summary>
      /// Subscribes to the stack's session collection at once. Nothing is tracked until the first
      /// collection change.
      /// </summary>
      public SessionStackHandler(WpfIntellisenseEngine engine, IIntellisenseSessionStack stack) {
        _Engine = engine;
        _Stack = stack;
        ((INotifyCollectionChanged)_Stack.Sessions).CollectionChanged += new NotifyCollectionChangedEventHandler(ehCollectionChanged);
      }
      /// <summary>
      /// Detaches the Opened handler before forgetting the popup, so a popup that is reused does
      /// not keep calling into this handler.
      /// </summary>
      void ClearQuickInfoPopup() {
        if (_QuickInfoPopup == null)
          return;
        _QuickInfoPopup.Opened -= new EventHandler(ehQuickInfoPopupOpened);
        _QuickInfoPopup = null;
      }
      /// <summary>
      /// Unsubscribes from the stack and from the top session, then drops the engine so that events
      /// arriving later no longer update it. Both handler pairs are removed because the tracked
      /// session may be of either kind. Removing a handler that was never attached has no effect.
      /// </summary>
      public void Close() {
        if (_Stack != null) {
          INotifyCollectionChanged sessions = _Stack.Sessions;
          if (sessions != null) {
            sessions.CollectionChanged -= new NotifyCollectionChangedEventHandler(ehCollectionChanged);
          }
          _Stack = null;
        }
        if (_TopSession != null) {
          _TopSession.PresenterChanged -= new EventHandler(ehCompletionSessionPresenterChanged);
          _TopSession.Dismissed -= new EventHandler(ehCompletionSessionDissmissed);

          _TopSession.PresenterChanged -= new EventHandler(ehQuickInfoSessionPresenterChanged);
          _TopSession.Dismissed -= new EventHandler(ehQuickInfoSessionDismissed);
          _TopSession = null;
        }
        ClearQuickInfoPopup();
        _Engine = null;
      }

      /// <summary>
      /// Commits only when the tracked session is a completion session with a selected set.
      /// </summary>
      public void CommitCompletionSession() {
        ICompletionSession session = _TopSession as ICompletionSession;
        if (session == null)
          return;
        if (session.SelectedCompletionSet == null)
          return;
        session.Commit();
      }
      public void CollapseAllSessions() {
        if (_Stack == null)
          return;
        _Stack.CollapseAllSessions();
      }
      /// <summary>
      /// Null when the tracked top session is not a completion session.
      /// </summary>
      internal ICompletionSession CompletionSession {
        get { return _TopSession as ICompletionSession; }
      }

      public bool HasSelectedCompletionSet {
        get {
          ICompletionSession session = _TopSession as ICompletionSession;
          if(session == null)
            return false;
          CompletionSet set = session.SelectedCompletionSet;
          if (set == null)
            return false;
          CompletionSelectionStatus status = set.SelectionStatus;
          if (status == null)
            return false;
          return status.IsSelected;
        }
      }
      public bool SmartTagSessionActive {
        get { return ActiveSmartTagSession != null; }
      }
      /// <summary>
      /// Returns the first smart-tag session, in stack order, that is in the Expanded state.
      /// Collapsed smart tags are ignored.
      /// </summary>
      public IIntellisenseSession ActiveSmartTagSession {
        get {
          if (_Stack == null)
            return null;
          foreach (IIntellisenseSession session in _Stack.Sessions) {
            ISmartTagSession smartTagSession = session as ISmartTagSession;
            if (smartTagSession != null)
              if (smartTagSession.State == SmartTagState.Expanded)
                return smartTagSession;
          }
          return null;
        }
      }

      /// <summary>
      /// Yields every smart-tag session on the stack, whatever its state. The iterator reads the
      /// stack lazily, so it reflects the stack at enumeration time.
      /// </summary>
      public IEnumerable<ISmartTagSession> SmartTagSessions {
        get {
          if (_Stack == null)
            yield break;
          foreach (IIntellisenseSession session in _Stack.Sessions) {
            ISmartTagSession smartTagSession = session as ISmartTagSession;
            if (smartTagSession != null)
              yield return smartTagSession;
          }
        }
      }

      void ehCollectionChanged(object sender, NotifyCollectionChangedEventArgs ea) {
        if (_Stack == null)
          return;

        // A completion session on top replaces the tracked session. Handlers are detached from the
        // old session, and from the new one, which keeps them while a quick-info session covers
        // it, before attaching to the new one, so a session never carries duplicate subscriptions.
        if (_Stack.TopSession != _TopSession && _Stack.TopSession is ICompletionSession) {
          ICompletionSession old = _TopSession as ICompletionSession;
          if (_TopSession != null) {
            _TopSession.PresenterChanged -= new EventHandler(ehCompletionSessionPresenterChanged);
            _TopSession.Dismissed -= new EventHandler(ehCompletionSessionDissmissed);
            if (old != null) {
              old.Committed -= new EventHandler(ehCommitted);
              old.SelectedCompletionSetChanged -= new EventHandler<ValueChangedEventArgs<CompletionSet>>(ehSelectedCompletionSetChanged);
            }
          }
          var session = _Stack.TopSession as ICompletionSession;
          _TopSession = session;
          if (session != null) {
            session.PresenterChanged -= new EventHandler(ehCompletionSessionPresenterChanged);
            session.Dismissed -= new EventHandler(ehCompletionSessionDissmissed);
            session.Committed -= new EventHandler(ehCommitted);
            session.SelectedCompletionSetChanged -= new EventHandler<ValueChangedEventArgs<CompletionSet>>(ehSelectedCompletionSetChanged);
            session.PresenterChanged += new EventHandler(ehCompletionSessionPresenterChanged);
            session.Dismissed += new EventHandler(ehCompletionSessionDissmissed);
            session.Committed += new EventHandler(ehCommitted);
            session.SelectedCompletionSetChanged += new  EventHandler<ValueChangedEventArgs<CompletionSet>>(ehSelectedCompletionSetChanged);
          }
        } 
        else if(_Stack.TopSession != _TopSession) {
          if (_Stack.TopSession is IQuickInfoSession || _Stack.TopSession is ISignatureHelpSession) {
            if (_TopSession != null) {
              _TopSession.PresenterChanged -= new EventHandler(ehQuickInfoSessionPresenterChanged);
              _TopSession.Dismissed -= new EventHandler(ehQuickInfoSessionDismissed);

            }
            _TopSession = _Stack.TopSession;
            if (_TopSession != null) {
              _TopSession.PresenterChanged += new EventHandler(ehQuickInfoSessionPresenterChanged);
              _TopSession.Dismissed += new EventHandler(ehQuickInfoSessionDismissed);
            }
          }
        }
        // The flag follows whatever session is on top, of any kind, and a dismissed top session
        // counts as inactive.
        if (_Engine != null) {
          var isActive =
            _Stack != null && _Stack.TopSession != null;
          _Engine.IsAnyIntellisenseSessionActive = isActive && !_Stack.TopSession.IsDismissed;
        }
      }
      /// <summary>
      /// Moves the selection-status subscription from the old set to the new one, so only
      /// selections in the current set are recorded. The new set's applicable-to span is kept for
      /// the commit.
      /// </summary>
      void ehSelectedCompletionSetChanged(object sender, ValueChangedEventArgs<CompletionSet> e) {
        if (e.OldValue != null) {
          e.OldValue.SelectionStatusChanged -= new EventHandler<ValueChangedEventArgs<CompletionSelectionStatus>>(ehSelectionStatusChanged);
        }
        if (e.NewValue != null) {
          e.NewValue.SelectionStatusChanged += new EventHandler<ValueChangedEventArgs<CompletionSelectionStatus>>(ehSelectionStatusChanged);
          applicableTo = e.NewValue.ApplicableTo;
        }
      }
      /// <summary>
      /// Only fully selected completions are recorded. A status that is not selected leaves the
      /// previous record unchanged.
      /// </summary>
      void ehSelectionStatusChanged(object sender, ValueChangedEventArgs<CompletionSelectionStatus> e) {
        if (e.NewValue != null && e.NewValue.Completion != null && e.NewValue.IsSelected)
          _CommitedCompletion = e.NewValue.Completion;
      }
      /// <summary>
      /// Does nothing unless CodeRush is loaded. After raising the event it clears the recorded
      /// completion and span, so a later commit cannot report stale values.
      /// </summary>
      void ehCommitted(object sender, EventArgs e) {
        if (!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
          return;

        ICompletionSession session = _TopSession as ICompletionSession;
        if (session == null)
          return;
        RaiseIntellisenseCompletionCommit(_CommitedCompletion, session, applicableTo);
        _CommitedCompletion = null;
        applicableTo = null;
      }
      /// <summary>
      /// Resolution order: the recorded completion, then the session's currently selected
      /// completion, then a "LastCommittedCompletion" entry in the text view's property bag. With
      /// no session, the argument is returned unchanged.
      /// </summary>
      Completion GetCompletion(Completion completion, ICompletionSession completionSession) {
        if (completionSession == null)
          return completion;
        if (completion != null)
          return completion;
        if (completionSession.SelectedCompletionSet != null &&
            completionSession.SelectedCompletionSet.SelectionStatus != null &&
            completionSession.SelectedCompletionSet.SelectionStatus.Completion != null) {
          return completionSession.SelectedCompletionSet.SelectionStatus.Completion;
        }
        Completion lastCompletion;
        if (completionSession.TextView != null && completionSession.TextView.Properties != null &&
            completionSession.TextView.Properties.TryGetProperty("LastCommittedCompletion", out lastCompletion)) {
          return lastCompletion;
        }
        return completion;
      }

      /// <summary>
      /// No event is raised when no completion can be resolved or when the argument builder returns
      /// null, for example when the span was never recorded.
      /// </summary>
      void RaiseIntellisenseCompletionCommit(Completion completion, ICompletionSession completionSession, ITrackingSpan applicableTo) {
        completion = GetCompletion(completion, completionSession);
        if (completion == null)
          return;
        IntellisenseCompletionCommitEventArgs eventArgs = InitCompletionCommitArgs(completionSession, completion, applicableTo);
        if (eventArgs == null)
          return;
        EventNexus.OnIntellisenseCompletionCommit(eventArgs);
      }
      /// <summary>
      /// Converts the editor completion to a CodeRush completion and keeps the original in Tag.
      /// Completion type, expansion text and expansion range are copied only when present in the
      /// completion's property bag. The caret position and the language element under the caret are
      /// captured as well.
      /// </summary>
      DevExpress.CodeRush.Core.IntellisenseCompletionCommitEventArgs InitCompletionCommitArgs(ICompletionSession session, Completion vsCompletion, ITrackingSpan appTo) {
        if (session == null || vsCompletion == null || appTo == null)
          return null;
        TextView dxView = IntellisenseHelper.GetTextView(session);
        SourceFile activeFile = IntellisenseHelper.GetActiveFile(session);
        if (dxView == null || dxView.Caret == null || activeFile == null)
          return null;
        SourcePoint caretPoint = dxView.Caret.SourcePoint;
        LanguageElement caretElement = activeFile.GetChildAt(caretPoint);
        DevExpress.CodeRush.Core.Completion dxCompletion = new DevExpress.CodeRush.Core.Completion(vsCompletion.InsertionText) {
          DisplayText = vsCompletion.DisplayText,
          Description = IntellisenseHelper.GetVsCompletionDescription(vsCompletion)
        };
        dxCompletion.Tag = vsCompletion;
        string completionType;
        if (vsCompletion.Properties.TryGetProperty<string>("CompletionType", out completionType))
          dxCompletion.CompletionType = completionType;
        string expansionText;
        if (vsCompletion.Properties.TryGetProperty<string>("ExpansionText", out expansionText))
          dxCompletion.ExpansionText = expansionText;
        SourceRange expansionRange;
        if (vsCompletion.Properties.TryGetProperty<SourceRange>("ExpansionRange", out expansionRange))
          dxCompletion.ExpansionRange = expansionRange;
        SourceRange sourceRangeToComplete = SourceRangeConverter.GetSourceRange(appTo);
        return new DevExpress.CodeRush.Core.IntellisenseCompletionCommitEventArgs(dxView, caretPoint, activeFile, caretElement, dxCompletion, sourceRangeToComplete);
      }

      /// <summary>
      /// Handles visibility of the completion presenter. On the first event whose control sits in a
      /// Popup, it detaches itself and stores the popup's offsets and the control's rendered size
      /// as the engine's intellisense rectangle.
      /// </summary>
      void control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        ContentControl control = sender as ContentControl;
        if (_Engine == null || control == null)
          return;
        Popup popup = control.Parent as Popup;
        if (popup == null)
          return;
        // Detaching here means each subscription made in ehCompletionSessionPresenterChanged sets
        // the rectangle at most once.
        control.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(control_IsVisibleChanged);
        _Engine.IntellisenseRect = new Rect(new Point(popup.HorizontalOffset, popup.VerticalOffset), new Size(control.RenderSize.Width, control.RenderSize.Height));
      }
      /// <summary>
      /// Intellisense counts as active while the tracked session has a presenter. A content-control
      /// presenter is also watched so that its popup rectangle can be captured once it becomes
      /// visible.
      /// </summary>
      void ehCompletionSessionPresenterChanged(object sender, EventArgs e) {
        if (_Engine != null) {
          _Engine.IsIntellisenseActive = _TopSession != null && _TopSession.Presenter != null;
          ContentControl control = _TopSession.Presenter as ContentControl;
          if (control != null)
            control.IsVisibleChanged += new DependencyPropertyChangedEventHandler(control_IsVisibleChanged);
        }
      }
      /// <summary>
      /// On dismissal, the active flag and the rectangle are both reset, so IntellisenseRect reads
      /// as empty either way.
      /// </summary>
      void ehCompletionSessionDissmissed(object sender, EventArgs e) {
        if (_Engine != null) {
          _Engine.IsIntellisenseActive = false;
          _Engine.IntellisenseRect = Rect.Empty;
        }
      }

      /// <summary>
      /// When the popup can be hooked, the tip-window flag is left for ehQuickInfoPopupOpened to
      /// set together with the rectangle. Otherwise the flag is set at once, with no rectangle.
      /// Exceptions are logged rather than allowed to leave the event.
      /// </summary>
      void ehQuickInfoSessionPresenterChanged(object sender, EventArgs e) {
        try {
          if (_TopSession == null || _TopSession.Presenter == null) {
            _Engine.IsTipWindowActive = false;
          }
          else {
            if (IsPresenterHooked(sender as IQuickInfoSession))
              return;
            _Engine.IsTipWindowActive = true;
          }
        }
        catch (Exception ex) {
          Log.SendException(ex);
        }
      }
      /// <summary>
      /// Clears the popup hook and the tip rectangle before lowering the flag, so the deactivation
      /// event sees an empty rectangle.
      /// </summary>
      void ehQuickInfoSessionDismissed(object sender, EventArgs e) {
        ClearQuickInfoPopup();
        if (_Engine == null)
          return;
        _Engine.ActiveTipWindowRect = Rect.Empty;
        _Engine.IsTipWindowActive = false;
      }

      /// <summary>
      /// Releases any earlier popup first, so at most one popup is hooked. Through reflection it
      /// reads the non-public instance field "_popup" from the presenter's runtime type, and
      /// returns true only when that field holds a Popup and Opened has been subscribed.
      /// </summary>
      public bool IsPresenterHooked(IQuickInfoSession session) {
        ClearQuickInfoPopup();
        if (session == null)
          return false;
        IIntellisensePresenter presenter = session.Presenter;
        if (presenter == null)
          return false;
        FieldInfo info = presenter.GetType().GetField("_popup", BindingFlags.NonPublic | BindingFlags.Instance);
        if (info == null)
          return false;
        _QuickInfoPopup = info.GetValue(presenter) as Popup;
        if (_QuickInfoPopup == null)
          return false;
        _QuickInfoPopup.Opened += new EventHandler(ehQuickInfoPopupOpened);
        return true;
      }
      /// <summary>
      /// Records the popup child's screen position, taken as its top-left corner via PointToScreen,
      /// together with its rendered size, and then raises the tip-window flag. The rectangle is
      /// therefore already set when the activation event fires.
      /// </summary>
      void ehQuickInfoPopupOpened(object sender, EventArgs e) {
        try {
          Popup popup = sender as Popup;
          if (popup == null)
            return;
          System.Windows.Size size = popup.Child.RenderSize;
          System.Windows.Point point = popup.Child.PointToScreen(new System.Windows.Point(0, 0));
          _Engine.ActiveTipWindowRect = new Rect(point.X, point.Y, size.Width, size.Height);
          _Engine.IsTipWindowActive = true;
        }
        catch (Exception ex) {
          Log.SendException(ex);
        }
      }
    }
  }
}
