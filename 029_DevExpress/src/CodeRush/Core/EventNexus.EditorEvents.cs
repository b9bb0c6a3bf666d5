/*
 * Declares the editor, document, build, debugger, designer, IntelliSense, menu, tip window and
 * marker events of the static EventNexus, plus a few On... methods that raise some of them. No
 * event here has a delegate field of its own: every add accessor hands the delegate to AddHandler
 * and every remove accessor to RemoveHandler, each under a key. The events whose accessors first
 * call EnsureVSEventGroup all use EventKey keys, and all other events use CodeRushEventKey keys.
 * Each On... method passes a key and its arguments to FireHandler, so a raise is tied to an event
 * only by sharing the same key.
 */
using System.ComponentModel;

using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public static partial class EventNexus
    {
        /// <summary>
        /// EditorBrowsableState.Never keeps the member out of IntelliSense member lists in
        /// consuming code, but it stays callable; here it is paired with an internal method, so
        /// outside this assembly it has no effect on who can call it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static void OnBeforeProjectElementRemove(ProjectElement project)
        {
            // The argument object is built on every call, before FireHandler is reached, whether
            // or not any handler is registered under BeforeProjectElementRemove.
            FireHandler(EventKey.BeforeProjectElementRemove, new ProjectElementEventHandlerArgs(project));
        }

        /// <summary>
        /// The member is public, so any code can call it; the attribute only hides it from
        /// IntelliSense completion lists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnReplacementStateChanged(object sender, ReplacementStateChangedEventArgs ea)
        {
            // Unlike the other raisers here, it forwards a caller-supplied sender along with the
            // arguments, so handlers see whatever object the caller passes as sender, including
            // null.
            FireHandler(EventKey.ReplacementStateChanged, sender, ea);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnBeginShutdown()
        {
            // Fires with the key alone: no sender or argument object is built here, so handlers
            // under DTEBeginShutdown get only what FireHandler itself supplies.
            FireHandler(EventKey.DTEBeginShutdown);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnFileChanged(string filePath)
        {
            // filePath is wrapped unchecked; an empty or null path reaches the handlers exactly as
            // given.
            FileChangedEventArgs ea = new FileChangedEventArgs(filePath);
            FireHandler(EventKey.FileChanged, ea);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnFilesInvalidatedAfterConfigurationChange(System.Collections.Generic.IEnumerable<SourceFile> files)
        {
            // The only raiser at the top of this file that uses a CodeRushEventKey key. The
            // sequence is passed through without being enumerated or copied here, so if the caller
            // hands in a lazy sequence, each handler that walks it runs that sequence again.
            FireHandler(CodeRushEventKey.FilesInvalidatedAfterConfigurationChange, files);
        }

        /// <summary>
        /// Uses its own key, InternalDocumentActivated, separate from the key of the public
        /// DocumentActivated event, so a delegate added to one is not registered under the other,
        /// even though both take DocumentEventHandler.
        /// </summary>
        internal static event DocumentEventHandler InternalDocumentActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.InternalDocumentActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.InternalDocumentActivated, value);
            }
        }

        /// <summary>
        /// Counterpart of InternalDocumentActivated with its own key; a handler added to the public
        /// DocumentDeactivated is not reached through this key.
        /// </summary>
        internal static event DocumentEventHandler InternalDocumentDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.InternalDocumentDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.InternalDocumentDeactivated, value);
            }
        }

        /// <summary>
        /// Public but hidden from completion lists. It uses EventKey.DocumentClosing and the
        /// DocumentHandler delegate, while the public DocumentClosing event uses
        /// CodeRushEventKey.DocumentClosing and DocumentEventHandler, so these are two unrelated
        /// subscriptions despite the shared name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event DocumentHandler InternalDocumentClosing
        {
            add
            {
                // EnsureVSEventGroup runs first, so the Document group has been ensured before
                // AddHandler is given that group for the new delegate.
                EnsureVSEventGroup(VSEventGroup.Document);
                // This three-argument AddHandler overload carries the group the delegate belongs
                // to; the matching remove calls RemoveHandler with only the key and the delegate.
                AddHandler(EventKey.DocumentClosing, VSEventGroup.Document, value);
            }
            remove
            {
                // Remove also ensures the Document group, so unsubscribing can be the first call
                // that touches that group, even when nothing was added before.
                EnsureVSEventGroup(VSEventGroup.Document);
                RemoveHandler(EventKey.DocumentClosing, value);
            }
        }

        /// <summary>
        /// Follows the same pattern as InternalDocumentClosing: an EventKey key, the Document group
        /// ensured in both accessors, and the group passed only when adding.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event DocumentHandler InternalDocumentOpened
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                AddHandler(EventKey.DocumentOpened, VSEventGroup.Document, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                RemoveHandler(EventKey.DocumentOpened, value);
            }
        }

        /// <summary>
        /// Takes DocumentOpeningHandler, a different delegate type from the
        /// DocumentOpeningEventHandler of the public DocumentOpening event, and is keyed by
        /// EventKey.DocumentOpening rather than the CodeRushEventKey of the same name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event DocumentOpeningHandler InternalDocumentOpening
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                AddHandler(EventKey.DocumentOpening, VSEventGroup.Document, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                RemoveHandler(EventKey.DocumentOpening, value);
            }
        }

        /// <summary>
        /// One of the four hidden document events that share the Document group; each of them
        /// ensures the group in both add and remove.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event DocumentHandler InternalDocumentSaved
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                AddHandler(EventKey.DocumentSaved, VSEventGroup.Document, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Document);
                RemoveHandler(EventKey.DocumentSaved, value);
            }
        }

        /// <summary>
        /// Separate from the public EditorFontChanged, which uses a different key with the same
        /// SimpleEventHandler type; a delegate subscribed to one gets nothing raised under the
        /// other's key.
        /// </summary>
        internal static event SimpleEventHandler InternalEditorFontChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.InternalEditorFontChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.InternalEditorFontChanged, value);
            }
        }

        /// <summary>
        /// Internal counterpart of TextDocumentActivated, with its own key, so internal and public
        /// subscribers are kept apart.
        /// </summary>
        internal static event TextDocumentEventHandler InternalTextDocumentActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.InternalTextDocumentActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.InternalTextDocumentActivated, value);
            }
        }

        /// <summary>
        /// Paired with InternalTextDocumentActivated; like it, this event uses only a
        /// CodeRushEventKey key and no event group.
        /// </summary>
        internal static event TextDocumentEventHandler InternalTextDocumentDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.InternalTextDocumentDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.InternalTextDocumentDeactivated, value);
            }
        }

        /// <summary>
        /// Internal, while PostTextChanged is public, though both take TextChangedEventHandler;
        /// because their keys differ, a delegate must be added to each event separately to hear
        /// both.
        /// </summary>
        internal static event TextChangedEventHandler PreTextChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.PreTextChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.PreTextChanged, value);
            }
        }

        /// <summary>
        /// The public text change event; it shares a delegate type with the internal PreTextChanged
        /// but not its key.
        /// </summary>
        public static event TextChangedEventHandler PostTextChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.PostTextChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.PostTextChanged, value);
            }
        }

        /// <summary>
        /// The four build events (BuildBegin, BuildDone, ProjectBuildBegin, ProjectBuildDone) all
        /// share the Build group and ensure it in both accessors before touching the handler under
        /// an EventKey key.
        /// </summary>
        public static event BuildEventHandler BuildBegin
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                AddHandler(EventKey.BuildBegin, VSEventGroup.Build, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                RemoveHandler(EventKey.BuildBegin, value);
            }
        }

        /// <summary>
        /// Same Build group and pattern as BuildBegin, with BuildEventHandler as well, but under
        /// its own BuildDone key.
        /// </summary>
        public static event BuildEventHandler BuildDone
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                AddHandler(EventKey.BuildDone, VSEventGroup.Build, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                RemoveHandler(EventKey.BuildDone, value);
            }
        }

        /// <summary>
        /// The event name puts Project first, but the key is EventKey.BuildProjectBegin; anything
        /// that looks the subscription up by key has to use that spelling.
        /// </summary>
        public static event BuildProjectBeginHandler ProjectBuildBegin
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                AddHandler(EventKey.BuildProjectBegin, VSEventGroup.Build, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                RemoveHandler(EventKey.BuildProjectBegin, value);
            }
        }

        /// <summary>
        /// Keyed by EventKey.BuildProjectDone, mirroring ProjectBuildBegin; it takes
        /// BuildProjectDoneHandler rather than that event's BuildProjectBeginHandler.
        /// </summary>
        public static event BuildProjectDoneHandler ProjectBuildDone
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                AddHandler(EventKey.BuildProjectDone, VSEventGroup.Build, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Build);
                RemoveHandler(EventKey.BuildProjectDone, value);
            }
        }

        /// <summary>
        /// From here to the debugger events, the accessors use CodeRushEventKey keys and do not
        /// call EnsureVSEventGroup, so subscribing touches no event group.
        /// </summary>
        public static event CaretMovedEventHandler CaretMoved
        {
            add
            {
                AddHandler(CodeRushEventKey.CaretMoved, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.CaretMoved, value);
            }
        }

        /// <summary>
        /// Takes DocumentSetTextEventHandler and, like CaretMoved, calls AddHandler with only a key
        /// and the delegate.
        /// </summary>
        public static event DocumentSetTextEventHandler DocumentSetText
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentSetText, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentSetText, value);
            }
        }

        /// <summary>
        /// Each editor state event here has its own key, so SelectionChanged and CaretMoved
        /// subscriptions are kept under separate keys.
        /// </summary>
        public static event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.SelectionChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.SelectionChanged, value);
            }
        }

        /// <summary>
        /// Same key-only pattern; ClipboardChangedEventHandler is the delegate type subscribers
        /// must match.
        /// </summary>
        public static event ClipboardChangedEventHandler ClipboardChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.ClipboardChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.ClipboardChanged, value);
            }
        }

        /// <summary>
        /// The six debugger events share the Debugger group. Each ensures it in add and remove, and
        /// passes it to AddHandler under an EventKey key.
        /// </summary>
        public static event DebuggerContextChangedHandler DebuggerContextChanged
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerContextChanged, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerContextChanged, value);
            }
        }

        /// <summary>
        /// Same Debugger group pattern as DebuggerContextChanged, with its own delegate type and
        /// key.
        /// </summary>
        public static event DebuggerEnterBreakModeHandler DebuggerEnterBreakMode
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerEnterBreakMode, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerEnterBreakMode, value);
            }
        }

        /// <summary>
        /// Design, break and run mode changes have separate keys, so a subscriber who needs every
        /// mode change adds to each of the three events.
        /// </summary>
        public static event DebuggerEnterDesignModeHandler DebuggerEnterDesignMode
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerEnterDesignMode, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerEnterDesignMode, value);
            }
        }

        /// <summary>
        /// Same Debugger group pattern, keyed by DebuggerEnterRunMode.
        /// </summary>
        public static event DebuggerEnterRunModeHandler DebuggerEnterRunMode
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerEnterRunMode, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerEnterRunMode, value);
            }
        }

        /// <summary>
        /// Unhandled and thrown exceptions have separate keys and separate delegate types, so a
        /// delegate added here is not registered under the thrown key.
        /// </summary>
        public static event DebuggerExceptionNotHandledHandler DebuggerExceptionNotHandled
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerExceptionNotHandled, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerExceptionNotHandled, value);
            }
        }

        /// <summary>
        /// Last of the Debugger group events; like the others, its remove ensures the group and
        /// then calls RemoveHandler without it.
        /// </summary>
        public static event DebuggerExceptionThrownHandler DebuggerExceptionThrown
        {
            add
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                AddHandler(EventKey.DebuggerExceptionThrown, VSEventGroup.Debugger, value);
            }
            remove
            {
                EnsureVSEventGroup(VSEventGroup.Debugger);
                RemoveHandler(EventKey.DebuggerExceptionThrown, value);
            }
        }

        /// <summary>
        /// The four designer events share DesignerHandler but each has its own CodeRushEventKey
        /// key, and none of them touches an event group.
        /// </summary>
        public static event DesignerHandler DesignerActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.DesignerActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DesignerActivated, value);
            }
        }

        /// <summary>
        /// Same DesignerHandler type and key-only pattern as DesignerActivated, under its own key.
        /// </summary>
        public static event DesignerHandler DesignerClosing
        {
            add
            {
                AddHandler(CodeRushEventKey.DesignerClosing, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DesignerClosing, value);
            }
        }

        /// <summary>
        /// Same pattern, under the DesignerCreated key.
        /// </summary>
        public static event DesignerHandler DesignerCreated
        {
            add
            {
                AddHandler(CodeRushEventKey.DesignerCreated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DesignerCreated, value);
            }
        }

        /// <summary>
        /// Same pattern, under the DesignerDeactivated key.
        /// </summary>
        public static event DesignerHandler DesignerDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.DesignerDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DesignerDeactivated, value);
            }
        }

        /// <summary>
        /// Public document events keyed by CodeRushEventKey. They are separate from the hidden
        /// Internal... document events, which either use other CodeRushEventKey keys or EventKey
        /// keys with the Document group.
        /// </summary>
        public static event DocumentEventHandler DocumentActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentActivated, value);
            }
        }

        /// <summary>
        /// Public counterpart of InternalDocumentDeactivated; they share DocumentEventHandler but
        /// not a key.
        /// </summary>
        public static event DocumentEventHandler DocumentDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentDeactivated, value);
            }
        }

        /// <summary>
        /// Shares a name with InternalDocumentClosing, but its key comes from CodeRushEventKey and
        /// its delegate is DocumentEventHandler, so it is a different subscription.
        /// </summary>
        public static event DocumentEventHandler DocumentClosing
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentClosing, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentClosing, value);
            }
        }

        /// <summary>
        /// Same split as DocumentClosing: this public event and InternalDocumentOpened use
        /// different key enumerations and different delegate types.
        /// </summary>
        public static event DocumentEventHandler DocumentOpened
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentOpened, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentOpened, value);
            }
        }

        /// <summary>
        /// Its delegate is DocumentOpeningEventHandler, while InternalDocumentOpening takes
        /// DocumentOpeningHandler; handlers written for one cannot be added to the other.
        /// </summary>
        public static event DocumentOpeningEventHandler DocumentOpening
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentOpening, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentOpening, value);
            }
        }

        /// <summary>
        /// Takes its own DocumentRenamedEventHandler rather than the DocumentEventHandler of the
        /// neighbouring document events.
        /// </summary>
        public static event DocumentRenamedEventHandler DocumentRenamed
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentRenamed, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentRenamed, value);
            }
        }

        /// <summary>
        /// Public saved event under CodeRushEventKey.DocumentSaved, separate from the
        /// EventKey.DocumentSaved that InternalDocumentSaved uses.
        /// </summary>
        public static event DocumentEventHandler DocumentSaved
        {
            add
            {
                AddHandler(CodeRushEventKey.DocumentSaved, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.DocumentSaved, value);
            }
        }

        /// <summary>
        /// Public text document events, each under its own key, separate from the internal pair
        /// with the same delegate type.
        /// </summary>
        public static event TextDocumentEventHandler TextDocumentActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.TextDocumentActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.TextDocumentActivated, value);
            }
        }

        /// <summary>
        /// Public counterpart of InternalTextDocumentDeactivated; the keys differ.
        /// </summary>
        public static event TextDocumentEventHandler TextDocumentDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.TextDocumentDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.TextDocumentDeactivated, value);
            }
        }

        /// <summary>
        /// Has no internal twin among the events here; it takes TextDocumentEventHandler like the
        /// activation pair.
        /// </summary>
        public static event TextDocumentEventHandler TextDocumentReloaded
        {
            add
            {
                AddHandler(CodeRushEventKey.TextDocumentReloaded, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.TextDocumentReloaded, value);
            }
        }

        /// <summary>
        /// PreliminaryTextChangeCommit and FinalTextChangeCommit share TextChangeCommitEventHandler
        /// but have separate keys, so one handler added to both is registered twice, once under
        /// each key.
        /// </summary>
        public static event TextChangeCommitEventHandler PreliminaryTextChangeCommit
        {
            add
            {
                AddHandler(CodeRushEventKey.PreliminaryTextChangeCommit, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.PreliminaryTextChangeCommit, value);
            }
        }

        /// <summary>
        /// Same delegate type as PreliminaryTextChangeCommit, under its own key.
        /// </summary>
        public static event TextChangeCommitEventHandler FinalTextChangeCommit
        {
            add
            {
                AddHandler(CodeRushEventKey.FinalTextChangeCommit, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.FinalTextChangeCommit, value);
            }
        }

        /// <summary>
        /// Typing and typed are separate keys with separate delegate types, so a delegate fits only
        /// one of the two events.
        /// </summary>
        public static event EditorCharacterTypingEventHandler EditorCharacterTyping
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorCharacterTyping, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorCharacterTyping, value);
            }
        }

        /// <summary>
        /// Same key-only pattern as EditorCharacterTyping, with EditorCharacterTypedEventHandler.
        /// </summary>
        public static event EditorCharacterTypedEventHandler EditorCharacterTyped
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorCharacterTyped, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorCharacterTyped, value);
            }
        }

        /// <summary>
        /// Public raiser for the EditorCharacterCancelled event below; it fires the same key that
        /// event's accessors register under, so calling it is how the delegates added there are
        /// reached.
        /// </summary>
        public static void OnEditorCharacterCancelled(EditorCharacterCancelledEventArgs ea)
        {
            FireHandler(CodeRushEventKey.EditorCharacterCancelled, ea);
        }

        /// <summary>
        /// The key here must stay equal to the one in OnEditorCharacterCancelled; if the two
        /// diverged, raising would no longer reach these subscribers.
        /// </summary>
        public static event EditorCharacterCancelledEventHandler EditorCharacterCancelled
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorCharacterCancelled, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorCharacterCancelled, value);
            }
        }

        /// <summary>
        /// Public font change event; the internal InternalEditorFontChanged uses a different key.
        /// </summary>
        public static event SimpleEventHandler EditorFontChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorFontChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorFontChanged, value);
            }
        }

        /// <summary>
        /// Takes EditorIdleEventHandler and registers under the EditorIdle key.
        /// </summary>
        public static event EditorIdleEventHandler EditorIdle
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorIdle, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorIdle, value);
            }
        }

        /// <summary>
        /// DoubleClick, Down, Up, Move and Wheel share EditorMouseEventHandler. Enter, Leave,
        /// SizeChanged and ZoomLevelChanged take EditorEventHandler, and Hover has its own type, so
        /// a handler's signature decides which of these events it can join.
        /// </summary>
        public static event EditorMouseEventHandler EditorMouseDoubleClick
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseDoubleClick, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseDoubleClick, value);
            }
        }

        /// <summary>
        /// Takes the plain EditorEventHandler, unlike the click, move and wheel events.
        /// </summary>
        public static event EditorEventHandler EditorMouseEnter
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseEnter, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseEnter, value);
            }
        }

        /// <summary>
        /// Size and zoom changes use the same EditorEventHandler type as mouse enter and leave,
        /// under separate keys.
        /// </summary>
        public static event EditorEventHandler EditorSizeChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorSizeChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorSizeChanged, value);
            }
        }

        /// <summary>
        /// Same EditorEventHandler pattern, under the EditorZoomLevelChanged key.
        /// </summary>
        public static event EditorEventHandler EditorZoomLevelChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorZoomLevelChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorZoomLevelChanged, value);
            }
        }

        /// <summary>
        /// Counterpart of EditorMouseEnter; the two events share the delegate type but not the key.
        /// </summary>
        public static event EditorEventHandler EditorMouseLeave
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseLeave, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseLeave, value);
            }
        }

        /// <summary>
        /// The only mouse event here that uses EditorMouseHoverEventHandler.
        /// </summary>
        public static event EditorMouseHoverEventHandler EditorMouseHover
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseHover, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseHover, value);
            }
        }

        /// <summary>
        /// Down, Up, Move and Wheel are each registered under their own key, so a delegate added to
        /// all four is stored four times.
        /// </summary>
        public static event EditorMouseEventHandler EditorMouseDown
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseDown, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseDown, value);
            }
        }

        /// <summary>
        /// Same EditorMouseEventHandler type and key-only pattern as EditorMouseDown.
        /// </summary>
        public static event EditorMouseEventHandler EditorMouseUp
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseUp, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseUp, value);
            }
        }

        /// <summary>
        /// Same pattern, under the EditorMouseMove key.
        /// </summary>
        public static event EditorMouseEventHandler EditorMouseMove
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseMove, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseMove, value);
            }
        }

        /// <summary>
        /// Same pattern, under the EditorMouseWheel key.
        /// </summary>
        public static event EditorMouseEventHandler EditorMouseWheel
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMouseWheel, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMouseWheel, value);
            }
        }

        /// <summary>
        /// Takes FeatureInvokedEventHandler and registers under the FeatureInvoked key.
        /// </summary>
        public static event FeatureInvokedEventHandler FeatureInvoked
        {
            add
            {
                AddHandler(CodeRushEventKey.FeatureInvoked, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.FeatureInvoked, value);
            }
        }

        /// <summary>
        /// Takes CreateTileEventHandler and registers under the CreateTile key.
        /// </summary>
        public static event CreateTileEventHandler CreateTile
        {
            add
            {
                AddHandler(CodeRushEventKey.CreateTile, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.CreateTile, value);
            }
        }

        /// <summary>
        /// Separate from EditorValidateLanguageElementClipRegion, which has its own key, delegate
        /// type, raiser and handler check.
        /// </summary>
        public static event EditorValidateClipRegionEventHandler EditorValidateClipRegion
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorValidateClipRegion, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorValidateClipRegion, value);
            }
        }

        /// <summary>
        /// Internal raiser for the language element clip region event; it fires the same key as the
        /// event's accessors and as EditorValidateLanguageElementClipRegionHasHandler.
        /// </summary>
        internal static void OnEditorValidateLanguageElementClipRegion(EditorValidateLanguageElementClipRegionEventArgs e)
        {
            FireHandler(CodeRushEventKey.EditorValidateLanguageElementClipRegion, e);
        }

        /// <summary>
        /// The language element clip region event is the only event in this file that has both a
        /// raiser and a handler check beside it.
        /// </summary>
        public static event EditorValidateLanguageElementClipRegionEventHandler EditorValidateLanguageElementClipRegion
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorValidateLanguageElementClipRegion, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorValidateLanguageElementClipRegion, value);
            }
        }

        /// <summary>
        /// A caller can read this before it builds an
        /// EditorValidateLanguageElementClipRegionEventArgs and raises, and skip both when it
        /// returns false.
        /// </summary>
        internal static bool EditorValidateLanguageElementClipRegionHasHandler
        {
            get
            {
                // Uses the same key as the add and remove accessors of
                // EditorValidateLanguageElementClipRegion, so its answer reflects exactly the
                // delegates registered through that event.
                return HandlerAssigned(CodeRushEventKey.EditorValidateLanguageElementClipRegion);
            }
        }

        /// <summary>
        /// EditorPaint, EditorPaintBackground and EditorPaintForeground share
        /// EditorPaintEventHandler, and each keeps its subscribers under a separate key.
        /// </summary>
        public static event EditorPaintEventHandler EditorPaint
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaint, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaint, value);
            }
        }

        /// <summary>
        /// Same EditorPaintEventHandler type as EditorPaint, under its own key.
        /// </summary>
        public static event EditorPaintEventHandler EditorPaintBackground
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintBackground, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintBackground, value);
            }
        }

        /// <summary>
        /// Same type again, under the EditorPaintForeground key.
        /// </summary>
        public static event EditorPaintEventHandler EditorPaintForeground
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintForeground, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintForeground, value);
            }
        }

        /// <summary>
        /// The language element, string, comment and XML doc comment paint events all take
        /// EditorPaintLanguageElementEventHandler, so one handler method can be added to any of
        /// them, once per key.
        /// </summary>
        public static event EditorPaintLanguageElementEventHandler EditorPaintLanguageElement
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintLanguageElement, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintLanguageElement, value);
            }
        }

        /// <summary>
        /// Same delegate type as EditorPaintLanguageElement, under its own key.
        /// </summary>
        public static event EditorPaintLanguageElementEventHandler EditorPaintString
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintString, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintString, value);
            }
        }

        /// <summary>
        /// Same delegate type, under the EditorPaintComment key.
        /// </summary>
        public static event EditorPaintLanguageElementEventHandler EditorPaintComment
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintComment, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintComment, value);
            }
        }

        /// <summary>
        /// Last of the four language element paint events, with a separate key from
        /// EditorPaintComment.
        /// </summary>
        public static event EditorPaintLanguageElementEventHandler EditorPaintXmlDocComment
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorPaintXmlDocComment, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorPaintXmlDocComment, value);
            }
        }

        /// <summary>
        /// Takes EditorScrolledEventHandler and registers under the EditorScrolled key.
        /// </summary>
        public static event EditorScrolledEventHandler EditorScrolled
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorScrolled, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorScrolled, value);
            }
        }

        /// <summary>
        /// Takes EditorSetCursorEventHandler and registers under the EditorSetCursor key.
        /// </summary>
        public static event EditorSetCursorEventHandler EditorSetCursor
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorSetCursor, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorSetCursor, value);
            }
        }

        /// <summary>
        /// Takes EditorMappingChangedEventHandler and registers under the EditorMappingChanged key.
        /// </summary>
        public static event EditorMappingChangedEventHandler EditorMappingChanged
        {
            add
            {
                AddHandler(CodeRushEventKey.EditorMappingChanged, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.EditorMappingChanged, value);
            }
        }

        /// <summary>
        /// IntellisenseActivated, IntellisenseDeactivated and IntellisensePresenterCreating take
        /// DefaultHandler, while the completion collecting, commit and dismissal events have their
        /// own argument-specific delegate types.
        /// </summary>
        public static event DefaultHandler IntellisenseActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisenseActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisenseActivated, value);
            }
        }

        /// <summary>
        /// Same DefaultHandler type as IntellisenseActivated, under its own key.
        /// </summary>
        public static event DefaultHandler IntellisenseDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisenseDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisenseDeactivated, value);
            }
        }

        /// <summary>
        /// Takes IntellisenseCollectingCompletionsEventHandler and registers under its own key.
        /// </summary>
        public static event IntellisenseCollectingCompletionsEventHandler IntellisenseCollectingCompletions
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisenseCollectingCompletions, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisenseCollectingCompletions, value);
            }
        }

        /// <summary>
        /// Takes IntellisenseCompletionCommitEventHandler and registers under its own key.
        /// </summary>
        public static event IntellisenseCompletionCommitEventHandler IntellisenseCompletionCommit
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisenseCompletionCommit, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisenseCompletionCommit, value);
            }
        }

        /// <summary>
        /// Takes IntellisenseSessionDismissedEventHandler and registers under its own key.
        /// </summary>
        public static event IntellisenseSessionDismissedEventHandler IntellisenseSessionDismissed
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisenseSessionDismissed, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisenseSessionDismissed, value);
            }
        }

        /// <summary>
        /// Uses DefaultHandler like the activation pair, under its own key.
        /// </summary>
        public static event DefaultHandler IntellisensePresenterCreating
        {
            add
            {
                AddHandler(CodeRushEventKey.IntellisensePresenterCreating, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.IntellisensePresenterCreating, value);
            }
        }

        /// <summary>
        /// Menu and tip window activation events all take DefaultHandler, each pair keyed
        /// separately.
        /// </summary>
        public static event DefaultHandler MenuActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.MenuActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.MenuActivated, value);
            }
        }

        /// <summary>
        /// Counterpart of MenuActivated, with the same delegate type and its own key.
        /// </summary>
        public static event DefaultHandler MenuDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.MenuDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.MenuDeactivated, value);
            }
        }

        /// <summary>
        /// Same DefaultHandler pattern as the menu events.
        /// </summary>
        public static event DefaultHandler TipWindowActivated
        {
            add
            {
                AddHandler(CodeRushEventKey.TipWindowActivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.TipWindowActivated, value);
            }
        }

        /// <summary>
        /// Counterpart of TipWindowActivated, under its own key.
        /// </summary>
        public static event DefaultHandler TipWindowDeactivated
        {
            add
            {
                AddHandler(CodeRushEventKey.TipWindowDeactivated, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.TipWindowDeactivated, value);
            }
        }

        /// <summary>
        /// MarkerCollected and MarkerDropped share MarkerEventHandler but not a key, so a delegate
        /// added to one is not called for the other.
        /// </summary>
        public static event MarkerEventHandler MarkerCollected
        {
            add
            {
                AddHandler(CodeRushEventKey.MarkerCollected, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.MarkerCollected, value);
            }
        }

        /// <summary>
        /// Same MarkerEventHandler type as MarkerCollected, under the MarkerDropped key.
        /// </summary>
        public static event MarkerEventHandler MarkerDropped
        {
            add
            {
                AddHandler(CodeRushEventKey.MarkerDropped, value);
            }
            remove
            {
                RemoveHandler(CodeRushEventKey.MarkerDropped, value);
            }
        }
    }
}
