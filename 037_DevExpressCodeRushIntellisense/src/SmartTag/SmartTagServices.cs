/*
 * Owns the single active smart-tag session and is exported through MEF as the session manager, the
 * services and a startable component. Start subscribes to the Visual Studio caret, key and
 * deactivation events, and Stop unsubscribes them. A caret move or Escape closes the session and
 * cancels any pending single-action collection, while deactivation only closes the session.
 * StartSessionAtCaret either runs a lone action directly through a SingleActionInvoker or starts a
 * session and shows its menu at the main window, with session work marshalled to the main thread
 * through the dispatcher service.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    [Export(typeof(ISmartTagServices))]
    [Export(typeof(IStartable))]
    [Export(typeof(ISmartTagSessionManager))]
    class SmartTagServices : ISmartTagServices, ISmartTagSessionManager, IStartable {
        ISmartTagSession session;
        /// <summary>
        /// Invoker created by the latest shortcut request; it is kept so that a later caret move,
        /// Escape or new request can cancel its background collection.
        /// </summary>
        SingleActionInvoker activeSingleActionInvoker;
        [Import]
        internal ICompositionServiceProvider CompositionServiceProvider { get; set; }
        [Import]
        internal CodeAnalysis.Workspaces.IActiveContextServices Context { get; set; }
        [Import]
        internal IDispatcherService DispatcherService { get; set; }
        [Import]
        internal IMainWindowSmartTagPlacer MainWindowSmartTagPlacer { get; set; }
        [Import]
        internal IVSEvents VSEvents { get; set; }
        public event EventHandler<SessionStartedAtCaretEventArgs> SessionStartedAtCaret;
        void ehCaretPositionChanged(CaretEventArgs ea) {
            CloseAllSessions();
            StopSingleActionInvoker();
        }
        void ehKeyDown(object sender, KeyDownEventArgs ea) {
            try {
                if(ea.IsEscape) {
                    CloseAllSessions();
                    StopSingleActionInvoker();
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        void OnSessionStartedAtCaret(bool showTagGlyph) {
            var handler = SessionStartedAtCaret;
            if(handler != null)
                handler(this, new SessionStartedAtCaretEventArgs(showTagGlyph));
        }
        public void CloseAllSessions() {
            try {
                if(session != null) {
                    session.Dismiss();
                    session = null;
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        public void Start() {
            VSEvents.CaretPositionChanged += ehCaretPositionChanged;
            VSEvents.KeyDown += ehKeyDown;
            VSEvents.VisualStudioDeactivated += ehVisualStudioDeactivated;
        }
        void ehVisualStudioDeactivated(object sender, EventArgs e) => CloseAllSessions();
        public void StartSession(ISuggestedActionsProvider suggestedActionsProvider, ISmartTagPresenterProvider presenterProvider)
            => StartSession(suggestedActionsProvider, presenterProvider, null);
        /// <summary>
        /// Closes the old session in a separate main-thread call before building the new one.
        /// Without a presenter provider, a default one is created, and its imports are satisfied
        /// from the composition service when that service is available.
        /// </summary>
        public void StartSession(ISuggestedActionsProvider suggestedActionsProvider, ISmartTagPresenterProvider presenterProvider = null, ISessionProperties sessionProperties = null) {
            InvokeInMainThreadIfNeeded(() => {
                CloseAllSessions();
            });
            InvokeInMainThreadIfNeeded(() => {
                if(presenterProvider == null) {
                    presenterProvider = new DefaultSmartTagPresenterProvider();
                    if(CompositionServiceProvider != null) {
                        var svc = CompositionServiceProvider.GetCompositionService();
                        if(svc != null)
                            svc.SatisfyImportsOnce(presenterProvider);
                    }
                }
                session = new DefaultSmartTagSession(suggestedActionsProvider, presenterProvider, sessionProperties);
                session.Start();
            });
        }
        void StopSingleActionInvoker() {
            if(activeSingleActionInvoker == null)
                return;
            activeSingleActionInvoker.StopCollectingItems();
            activeSingleActionInvoker = null;
        }
        public void StartSessionAtCaret(ISuggestedActionsProvider suggestedActionsProvider, bool showTagGlyph = false, ISmartTagPresenterProvider presenterProvider = null, ISessionProperties sessionProperties = null) {
            if(suggestedActionsProvider == null)
                return;
            if(session != null)
                InvokeInMainThreadIfNeeded(() => CloseAllSessions());
            // When the recursive call below passes the invoker itself as the provider, both
            // references are the same object, which must stay alive because the session will read
            // its cached actions.
            if(activeSingleActionInvoker != null && !ReferenceEquals(activeSingleActionInvoker, suggestedActionsProvider))
                StopSingleActionInvoker();
            // Example: with a provider that allows shortcut invocation, the invoker collects for
            // up to 800 ms, and one collected action is invoked with nothing shown. Otherwise,
            // including when no result is stored yet, this method is re-entered with the invoker.
            // Its AllowInvokeSingleActionInShortcut is false, so the else branch opens a session
            // that reuses the collected or still-running result.
            if(suggestedActionsProvider.AllowInvokeSingleActionInShortcut) {
                activeSingleActionInvoker = new SingleActionInvoker(suggestedActionsProvider);
                activeSingleActionInvoker.StartCollectingActions();
                activeSingleActionInvoker.WaitResult(800);
                if(activeSingleActionInvoker.InvokeSingleActionSucceed())
                    return;
                StartSessionAtCaret(activeSingleActionInvoker, showTagGlyph, presenterProvider, sessionProperties);
            } else {
                InvokeInMainThreadIfNeeded(() => StartSession(suggestedActionsProvider, presenterProvider, sessionProperties));
                // ShowSmartTagMenu re-checks ActiveSession inside its action, so nothing is shown
                // if no session exists by the time the action runs.
                ShowSmartTagMenu(showTagGlyph);
            }
        }
        void ShowSmartTagMenu(bool showTagGlyph) {
            Action action = () => {
                if(ActiveSession == null)
                    return;
                ShowMenuAtMainWindow();
                OnSessionStartedAtCaret(showTagGlyph);
            };
            // While the main-window placer reports an active dialog, showing is queued with
            // BeginInvoke instead of being run synchronously.
            if(MainWindowSmartTagPlacer != null && MainWindowSmartTagPlacer.DialogActive)
                BeginInvokeInMainThread(action);
            else
                InvokeInMainThreadIfNeeded(action);
        }
        void ShowMenuAtMainWindow() {
            if(ActiveSession == null)
                return;
            if(MainWindowSmartTagPlacer != null)
                MainWindowSmartTagPlacer.ShowPopup();
        }
        /// <summary>
        /// Without a dispatcher service, the action runs on the calling thread. On both paths
        /// exceptions are logged rather than propagated, so callers continue even when the action
        /// failed.
        /// </summary>
        protected void InvokeInMainThreadIfNeeded(Action action) {
            try {
                if(DispatcherService == null)
                    action();
                else
                    DispatcherService.InvokeInMainThreadIfNeeded(() => {
                        try {
                            action();
                        } catch(Exception ex) {
                            Log.SendException(ex);
                        }
                    });
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Unlike InvokeInMainThreadIfNeeded, nothing runs when no dispatcher service is available,
        /// and otherwise the action is only queued, so it executes after the caller returns.
        /// </summary>
        protected void BeginInvokeInMainThread(Action action) {
            try {
                if(DispatcherService == null)
                    return;
                DispatcherService.BeginInvoke(() => {
                    try {
                        action();
                    } catch(Exception ex) {
                        Log.SendException(ex);
                    }
                });
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        public void Stop() {
            VSEvents.CaretPositionChanged -= ehCaretPositionChanged;
            VSEvents.KeyDown -= ehKeyDown;
            VSEvents.VisualStudioDeactivated -= ehVisualStudioDeactivated;
        }
        public ISmartTagSession ActiveSession => session;
        public int Order => 240;
    }
}
