namespace DevExpress.CodeRush.Core
{
    using System;
    using System.ComponentModel;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.ZenmeRix.Undo;

    /// <summary>
    /// Provides access to events.
    /// </summary>
    public static partial class EventNexus
    {

        /// <summary>
        /// This event fires when a ProjectItem gets removed from the Solution.
        /// </summary>
        public static event ProjectItemHandler ProjectItemRemoved { add { EnsureVSEventGroup(VSEventGroup.ProjectItem); AddHandler(EventKey.ProjectItemRemoved, VSEventGroup.ProjectItem, value); } remove { EnsureVSEventGroup(VSEventGroup.ProjectItem); RemoveHandler(EventKey.ProjectItemRemoved, value); } }

        /// <summary>
        /// This event fires when a ProjectItem gets renamed.
        /// </summary>
        public static event ProjectItemRenamedHandler ProjectItemRenamed { add { EnsureVSEventGroup(VSEventGroup.ProjectItem); AddHandler(EventKey.ProjectItemRenamed, VSEventGroup.ProjectItem, value); } remove { EnsureVSEventGroup(VSEventGroup.ProjectItem); RemoveHandler(EventKey.ProjectItemRenamed, value); } }

        /// <summary>
        /// This event fires when a new refactoring becomes activated.
        /// </summary>
        public static event RefactoringActivationEventHandler RefactoringActivated { add { AddHandler(CodeRushEventKey.RefactoringActivated, value); } remove { RemoveHandler(CodeRushEventKey.RefactoringActivated, value); } }

        /// <summary>
        /// This event fires when a new refactoring becomes deactivated.
        /// </summary>
        public static event RefactoringActivationEventHandler RefactoringDeactivated { add { AddHandler(CodeRushEventKey.RefactoringDeactivated, value); } remove { RemoveHandler(CodeRushEventKey.RefactoringDeactivated, value); } }

        /// <summary>
        /// This event fires immediately before content provider is executed, so that you can modify the language elements, for content provider to work on.
        /// </summary>
        public static event RefactoringActivationEventHandler BeforeContentProviderExecuted { add { AddHandler(CodeRushEventKey.BeforeContentProviderExecuted, value); } remove { RemoveHandler(CodeRushEventKey.BeforeContentProviderExecuted, value); } }

        /// <summary>
        /// This event fires when Active Refactoring's content provider becomes executed.
        /// </summary>
        public static event RefactoringActivationEventHandler ContentProviderExecuted { add { AddHandler(CodeRushEventKey.ContentProviderExecuted, value); } remove { RemoveHandler(CodeRushEventKey.ContentProviderExecuted, value); } }

        /// <summary>
        /// This event fires when projects selection changes.
        /// </summary>
        public static event DefaultHandler ProjectSelectionChange { add { EnsureVSEventGroup(VSEventGroup.Selection); AddHandler(EventKey.ProjectSelectionChange, VSEventGroup.Selection, value); } remove { EnsureVSEventGroup(VSEventGroup.Selection); RemoveHandler(EventKey.ProjectSelectionChange, value); } }

        /// <summary>
        /// This event fires after the solution has closed.
        /// </summary>
        public static event DefaultHandler AfterSolutionClosing { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionAfterClosing, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionAfterClosing, value); } }
        /// <summary>
        /// This event fires before the solution has closed.
        /// </summary>
        public static event DefaultHandler BeforeSolutionClosing { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionBeforeClosing, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionBeforeClosing, value); } }

        /// <summary>
        /// This event fires when a solution has been opened.
        /// </summary>
        public static event DefaultHandler SolutionOpened { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionOpened, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionOpened, value); } }

        /// <summary>
        /// This event is triggered immediately after the <see cref="EventNexus.SolutionOpened"/> event handler returns.
        /// </summary>
        public static event DefaultHandler SolutionOpenedEventFired { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionOpenedEventFired, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionOpenedEventFired, value); } }

        /// <summary>
        /// This event fires when a project has been added to the solution.
        /// </summary>
        public static event ProjectHandler ProjectAdded { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionProjectAdded, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionProjectAdded, value); } }
        /// <summary>
        /// This event fires when a project has been removed from the solution.
        /// </summary>
        public static event ProjectHandler ProjectRemoved { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionProjectRemoved, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionProjectRemoved, value); } }
        /// <summary>
        /// This event fires when a project has been renamed.
        /// </summary>
        public static event ProjectRenamedHandler ProjectRenamed { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionProjectRenamed, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionProjectRenamed, value); } }

        /// <summary>
        /// This event fires before a solution is about to be closed.
        /// </summary>
        public static event QueryCloseHandler QuerySolutionClose { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionQueryClose, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionQueryClose, value); } }
        /// <summary>
        /// This event fires when the current solution has been renamed.
        /// </summary>
        public static event RenamedHandler SolutionRenamed { add { EnsureVSEventGroup(VSEventGroup.Solution); AddHandler(EventKey.SolutionRenamed, VSEventGroup.Solution, value); } remove { EnsureVSEventGroup(VSEventGroup.Solution); RemoveHandler(EventKey.SolutionRenamed, value); } }

        /// <summary>
        /// This event fires when a ProjectItem gets added to the Solution. 
        /// </summary>
        public static event ProjectItemHandler SolutionItemAdded { add { EnsureVSEventGroup(VSEventGroup.SolutionItem); AddHandler(EventKey.SolutionItemAdded, VSEventGroup.SolutionItem, value); } remove { EnsureVSEventGroup(VSEventGroup.SolutionItem); RemoveHandler(EventKey.SolutionItemAdded, value); } }
        /// <summary> 
        /// This event fires when a ProjectItem gets removed from the Solution.
        /// </summary> 
        public static event ProjectItemHandler SolutionItemRemoved { add { EnsureVSEventGroup(VSEventGroup.SolutionItem); AddHandler(EventKey.SolutionItemRemoved, VSEventGroup.SolutionItem, value); } remove { EnsureVSEventGroup(VSEventGroup.SolutionItem); RemoveHandler(EventKey.SolutionItemRemoved, value); } }
        /// <summary> 
        /// This event fires when a ProjectItem gets renamed.
        /// </summary> 
        public static event ProjectItemRenamedHandler SolutionItemRenamed { add { EnsureVSEventGroup(VSEventGroup.SolutionItem); AddHandler(EventKey.SolutionItemRenamed, VSEventGroup.SolutionItem, value); } remove { EnsureVSEventGroup(VSEventGroup.SolutionItem); RemoveHandler(EventKey.SolutionItemRenamed, value); } }

        /// <summary>
        /// This event fires when a line in any text document has been changed.
        /// </summary>
        public static event LineChangedHandler LineChanged { add { EnsureVSEventGroup(VSEventGroup.TextEditor); AddHandler(EventKey.TextEditorLineChanged, VSEventGroup.TextEditor, value); } remove { EnsureVSEventGroup(VSEventGroup.TextEditor); RemoveHandler(EventKey.TextEditorLineChanged, value); } }

        /// <summary>
        /// This event fires when a new DocView is activated.
        /// </summary>
        public static event TextViewHandler TextViewActivated { add { AddHandler(CodeRushEventKey.TextViewActivated, value); } remove { RemoveHandler(CodeRushEventKey.TextViewActivated, value); } }

        /// <summary>
        /// This event fires when an active DocView is deactivated.
        /// </summary>
        public static event TextViewHandler TextViewDeactivated { add { AddHandler(CodeRushEventKey.TextViewDeactivated, value); } remove { RemoveHandler(CodeRushEventKey.TextViewDeactivated, value); } }

        /// <summary>
        /// This fires when a new view is created.
        /// </summary>
        public static event TextViewHandler TextViewCreated { add { AddHandler(CodeRushEventKey.TextViewCreated, value); } remove { RemoveHandler(CodeRushEventKey.TextViewCreated, value); } }

        /// <summary>
        /// This event fires when a IDE window is activated.
        /// </summary>
        public static event WindowActivatedHandler WindowActivated { add { EnsureVSEventGroup(VSEventGroup.Window); AddHandler(EventKey.WindowActivated, VSEventGroup.Window, value); } remove { EnsureVSEventGroup(VSEventGroup.Window); RemoveHandler(EventKey.WindowActivated, value); } }
        /// <summary>
        /// This event fires when an IDE window is about to be closed.
        /// </summary>
        public static event WindowHandler WindowClosing { add { EnsureVSEventGroup(VSEventGroup.Window); AddHandler(EventKey.WindowClosing, VSEventGroup.Window, value); } remove { EnsureVSEventGroup(VSEventGroup.Window); RemoveHandler(EventKey.WindowClosing, value); } }
        /// <summary>
        /// This event fires when an IDE window is created.
        /// </summary>
        public static event WindowHandler WindowCreated { add { EnsureVSEventGroup(VSEventGroup.Window); AddHandler(EventKey.WindowCreated, VSEventGroup.Window, value); } remove { EnsureVSEventGroup(VSEventGroup.Window); RemoveHandler(EventKey.WindowCreated, value); } }
        /// <summary>
        /// This event fires when an IDE window is moved.
        /// </summary>
        public static event WindowMovedHandler WindowMoved { add { EnsureVSEventGroup(VSEventGroup.Window); AddHandler(EventKey.WindowMoved, VSEventGroup.Window, value); } remove { EnsureVSEventGroup(VSEventGroup.Window); RemoveHandler(EventKey.WindowMoved, value); } }

        /// <summary>
        /// This event is triggered when the language service parser's cache has changed.
        /// </summary>
        public static event EventHandler FarCacheChanged { add { AddHandler(EventKey.FarCacheChanged, value); } remove { RemoveHandler(EventKey.FarCacheChanged, value); } }

        /// <summary>
        /// This event is triggered after the <see cref="EventNexus.FarCacheChanged"/> event and after the solution has been partially semantically parsed.
        /// </summary>
        public static event EventHandler FarCacheInSync { add { AddHandler(EventKey.FarCacheInSync, value); } remove { RemoveHandler(EventKey.FarCacheInSync, value); } }

        /// <summary>
        /// This event is triggered when a file is read from disk or saved to disk.
        /// </summary>
        public static event FileChangedEventHandler FileChanged { add { AddHandler(EventKey.FileChanged, value); } remove { RemoveHandler(EventKey.FileChanged, value); } }

        /// <summary>
        /// Fires when CodeRush is about to display smart tag menu and default items, allowing to alter the items beforehand.
        /// </summary>
        public static event SmartTagShowingEventHandler SmartTagShowing { add { AddHandler(CodeRushEventKey.SmartTagShowing, value); } remove { RemoveHandler(CodeRushEventKey.SmartTagShowing, value); } }

        /// <summary>
        /// Fires when CodeRush is about to hide smart tag menu.
        /// </summary>
        public static event SmartTagHidingEventHandler SmartTagHiding { add { AddHandler(CodeRushEventKey.SmartTagHiding, value); } remove { RemoveHandler(CodeRushEventKey.SmartTagHiding, value); } }

        /// <summary>
        /// Fires when CodeRush smart tag menu is about to be closed.
        /// </summary>
        public static event SmartTagMenuHidingEventHandler SmartTagMenuHiding { add { AddHandler(CodeRushEventKey.SmartTagMenuHiding, value); } remove { RemoveHandler(CodeRushEventKey.SmartTagMenuHiding, value); } }

        /// <summary>
        /// Fires when the solution has been completely semantically parsed.
        /// </summary>
        public static event EventHandler SolutionParsed { add { AddHandler(CodeRushEventKey.SolutionParsed, value); } remove { RemoveHandler(CodeRushEventKey.SolutionParsed, value); } }

        /// <summary> 
        /// This event fires after a project has been completely semantically parsed.
        /// </summary> 
        public static event ProjectParsedEventHandler ProjectParsed { add { AddHandler(CodeRushEventKey.ProjectParsed, value); } remove { RemoveHandler(CodeRushEventKey.ProjectParsed, value); } }

        /// <summary>
        /// This event fires when a menu has been shown.
        /// </summary>
        public static event AccessibleEventHandler MenuShown { add { AddHandler(CodeRushEventKey.MenuShown, value); } remove { RemoveHandler(CodeRushEventKey.MenuShown, value); } }
        /// <summary> 
        /// This event fires when a menu has been hidden.
        /// </summary> 
        public static event AccessibleEventHandler MenuHidden { add { AddHandler(CodeRushEventKey.MenuHidden, value); } remove { RemoveHandler(CodeRushEventKey.MenuHidden, value); } }
        /// <summary> 
        /// This event fires when a menu has focused a menu item.
        /// </summary> 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event AccessibleChildEventHandler MenuItemFocused { add { AddHandler(CodeRushEventKey.MenuItemFocused, value); } remove { RemoveHandler(CodeRushEventKey.MenuItemFocused, value); } }
        /// <summary>
        /// This event is public but hidden from IntelliSense, and unlike its neighbours it has no
        /// summary.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event KeyPressedEventHandler PreFilterKeyPressedEvent { add { AddHandler(CodeRushEventKey.PreFilterKeyPressedEvent, value); } remove { RemoveHandler(CodeRushEventKey.PreFilterKeyPressedEvent, value); } }
        /// <summary>
        /// This event fires before the current configuration is checked for refactoring activation or dismissal.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event EventHandler BeforeCheckRefactoringAvailability { add { AddHandler(CodeRushEventKey.BeforeCheckRefactoringAvailability, value); } remove { RemoveHandler(CodeRushEventKey.BeforeCheckRefactoringAvailability, value); } }
        /// <summary>
        /// This event fires after the current configuration is checked for refactoring activation or dismissal.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event EventHandler AfterCheckRefactoringAvailability { add { AddHandler(CodeRushEventKey.AfterCheckRefactoringAvailability, value); } remove { RemoveHandler(CodeRushEventKey.AfterCheckRefactoringAvailability, value); } }

        /// <summary>
        /// This event fires when language options have changed.
        /// </summary>
        public static event LanguageOptionsChangedEventHandler LanguageOptionsChanged { add { AddHandler(CodeRushEventKey.LanguageOptionsChanged, value); } remove { RemoveHandler(CodeRushEventKey.LanguageOptionsChanged, value); } }

        /// <summary>
        /// this event fires when a new option Page is set.
        /// </summary>
        public static event SetNewOptionPageEventHandler SetNewOptionPage { add { AddHandler(CodeRushEventKey.SetNewOptionPage, value); } remove { RemoveHandler(CodeRushEventKey.SetNewOptionPage, value); } }

        /// <summary>
        /// This event fires before a command is executed by the IDE. Pass true to the Cancel member of the EventArgs, passed to the event handler, to cancel the command's execution. You can obtain additional information from the passed CommandExecutingEventArgs instance.
        /// </summary>
        public static event CommandExecutingEventHandler CommandExecuting { add { EnsureVSEventGroup(VSEventGroup.Command); AddHandler(CodeRushEventKey.CommandExecuting, VSEventGroup.Command, value); } remove { EnsureVSEventGroup(VSEventGroup.Command); RemoveHandler(CodeRushEventKey.CommandExecuting, value); } }

        /// <summary>
        /// This event fires when a command has been executed by the IDE.
        /// </summary>
        public static event CommandExecutedEventHandler CommandExecuted { add { EnsureVSEventGroup(VSEventGroup.Command); AddHandler(CodeRushEventKey.CommandExecuted, VSEventGroup.Command, value); } remove { EnsureVSEventGroup(VSEventGroup.Command); RemoveHandler(CodeRushEventKey.CommandExecuted, value); } }

        /// <summary>
        /// This is raised from within this assembly only. Handlers are attached through the
        /// TextBufferAdded event below.
        /// </summary>
        internal static void OnTextBufferAdded(TextBufferAddedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferAdded, ea);
        }
        /// <summary>
        /// Raised when a text buffer is created. A TextBuffer is created immediately prior to the first view being added. 
        /// Using this event, a parser can support the lifetime requirements of a text buffer, even when views are created and destroyed dynamically.
        /// </summary>
        public static event TextBufferAddedEventHandler TextBufferAdded { add { AddHandler(CodeRushEventKey.TextBufferAdded, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferAdded, value); } }
        /// <summary>
        /// This fires while the buffer is still present. TextBufferRemoved follows once it is gone.
        /// </summary>
        internal static void OnTextBufferRemoving(TextBufferRemovingEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferRemoving, ea);
        }
        /// <summary>
        /// Raised when a text buffer is about to be removed. A TextBuffer is removed immediately after the last view is removed.
        /// </summary>
        public static event TextBufferRemovingEventHandler TextBufferRemoving { add { AddHandler(CodeRushEventKey.TextBufferRemoving, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferRemoving, value); } }
        /// <summary>
        /// This comes after TextBufferRemoving for the same buffer, per the event documentation
        /// below.
        /// </summary>
        internal static void OnTextBufferRemoved(TextBufferRemovedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferRemoved, ea);
        }
        /// <summary>
        /// Raised after a text buffer has been removed. A TextBuffer is removed immediately after the last view is removed.
        /// </summary>
        public static event TextBufferRemovedEventHandler TextBufferRemoved { add { AddHandler(CodeRushEventKey.TextBufferRemoved, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferRemoved, value); } }
        /// <summary>
        /// The idle timer is disabled only for the duration of this call.
        /// </summary>
        internal static void OnTextBufferChanging(TextBufferChangingEventArgs ea)
        {
            // The idle timer is held off while TextBufferChanging handlers run. ResumeIdleTimer
            // sits in the finally block so that a handler that throws cannot leave the timer
            // disabled.
            CodeRush.DisableIdleTimer();
            try
            {
                // This is the only raiser here that passes extra arguments, 0 and "Cancel", along
                // with the event args. Changing them affects only how TextBufferChanging is fired.
                FireHandler(CodeRushEventKey.TextBufferChanging, 0, "Cancel", ea);
            }
            finally
            {
                // This must run on every exit path, including exceptions. Each DisableIdleTimer
                // call above has to be paired with exactly one resume.
                CodeRush.ResumeIdleTimer();
            }
        }
        /// <summary>
        /// Raised immediately prior to a text buffer being changed. IsUndo and IsRedo are true when the change is caused by an undo or redo operation.
        /// </summary>
        public static event TextBufferChangingEventHandler TextBufferChanging { add { AddHandler(CodeRushEventKey.TextBufferChanging, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferChanging, value); } }
        /// <summary>
        /// This is the after-change counterpart of OnTextBufferChanging; it does not touch the idle
        /// timer.
        /// </summary>
        internal static void OnTextBufferChanged(TextBufferChangedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferChanged, ea);
        }
        /// <summary>
        /// Raised after the text buffer has been changed. IsUndo and IsRedo are true when the change is caused by an undo or redo operation.
        /// </summary>
        public static event TextBufferChangedEventHandler TextBufferChanged { add { AddHandler(CodeRushEventKey.TextBufferChanged, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferChanged, value); } }
        /// <summary>
        /// Per the event documentation, IsUndo and IsRedo are false in these args.
        /// </summary>
        internal static void OnTextBufferChangeCancelled(TextBufferChangeCancelledEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferChangeCancelled, ea);
        }
        /// <summary>
        /// Raised when an attempted change is cancelled. IsUndo and IsRedo are false when this event fires.
        /// </summary>
        public static event TextBufferChangeCancelledEventHandler TextBufferChangeCancelled { add { AddHandler(CodeRushEventKey.TextBufferChangeCancelled, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferChangeCancelled, value); } }
        internal static void OnTextBufferRenamed(TextBufferRenamedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferRenamed, ea);
        }
        /// <summary>
        /// Raised when a text buffer has been renamed.
        /// </summary>
        public static event TextBufferRenamedEventHandler TextBufferRenamed { add { AddHandler(CodeRushEventKey.TextBufferRenamed, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferRenamed, value); } }
        internal static void OnTextBufferChangesCommitted(TextBufferChangesCommittedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.TextBufferChangesCommitted, ea);
        }
        /// <summary>
        /// Raised when the current TextBuffer has committed pending changes.
        /// </summary>
        public static event TextBufferChangesCommittedEventHandler TextBufferChangesCommitted { add { AddHandler(CodeRushEventKey.TextBufferChangesCommitted, value); } remove { RemoveHandler(CodeRushEventKey.TextBufferChangesCommitted, value); } }

        /// <summary>
        /// The undo and redo raisers come in executing, executed and cancelled triples. Each one
        /// uses its own key, so undo subscribers never see redo events.
        /// </summary>
        internal static void OnUndoActionExecuting(UndoRedoActionExecutingEventArgs ea)
        {
            FireHandler(CodeRushEventKey.UndoActionExecuting, ea);
        }
        /// <summary> 
        /// Fires when an undo action is about to be executed. 
        /// </summary> 
        public static event UndoRedoActionExecutingEventHandler UndoActionExecuting { add { AddHandler(CodeRushEventKey.UndoActionExecuting, value); } remove { RemoveHandler(CodeRushEventKey.UndoActionExecuting, value); } }
        internal static void OnUndoActionExecuted(UndoRedoActionExecutedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.UndoActionExecuted, ea);
        }
        /// <summary> 
        /// Fires after an undo action has been executed.
        /// </summary> 
        public static event UndoRedoActionExecutedEventHandler UndoActionExecuted { add { AddHandler(CodeRushEventKey.UndoActionExecuted, value); } remove { RemoveHandler(CodeRushEventKey.UndoActionExecuted, value); } }
        internal static void OnUndoActionCancelled(UndoRedoActionCancelledEventArgs ea)
        {
            FireHandler(CodeRushEventKey.UndoActionCancelled, ea);
        }
        /// <summary> 
        /// Fires when an undo action has been cancelled.
        /// </summary> 
        public static event UndoRedoActionCancelledEventHandler UndoActionCancelled { add { AddHandler(CodeRushEventKey.UndoActionCancelled, value); } remove { RemoveHandler(CodeRushEventKey.UndoActionCancelled, value); } }
        /// <summary>
        /// Redo uses separate keys from undo, even though the args types are shared.
        /// </summary>
        internal static void OnRedoActionExecuting(UndoRedoActionExecutingEventArgs ea)
        {
            FireHandler(CodeRushEventKey.RedoActionExecuting, ea);
        }
        /// <summary> 
        /// Fires when a redo action is about to be executed. 
        /// </summary> 
        public static event UndoRedoActionExecutingEventHandler RedoActionExecuting { add { AddHandler(CodeRushEventKey.RedoActionExecuting, value); } remove { RemoveHandler(CodeRushEventKey.RedoActionExecuting, value); } }
        internal static void OnRedoActionExecuted(UndoRedoActionExecutedEventArgs ea)
        {
            FireHandler(CodeRushEventKey.RedoActionExecuted, ea);
        }
        /// <summary> 
        /// Fires after an redo action has been executed. 
        /// </summary> 
        public static event UndoRedoActionExecutedEventHandler RedoActionExecuted { add { AddHandler(CodeRushEventKey.RedoActionExecuted, value); } remove { RemoveHandler(CodeRushEventKey.RedoActionExecuted, value); } }
        internal static void OnRedoActionCancelled(UndoRedoActionCancelledEventArgs ea)
        {
            FireHandler(CodeRushEventKey.RedoActionCancelled, ea);
        }
        /// <summary> 
        /// Fires when an redo action has been cancelled. 
        /// </summary> 
        public static event UndoRedoActionCancelledEventHandler RedoActionCancelled { add { AddHandler(CodeRushEventKey.RedoActionCancelled, value); } remove { RemoveHandler(CodeRushEventKey.RedoActionCancelled, value); } }
        /// <summary>
        /// This is public but hidden from IntelliSense. Calling it from outside raises
        /// SolutionBuildStarting to every subscriber.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
        {
            // Subscribers see the same args instance that was passed in.
            FireHandler(CodeRushEventKey.SolutionBuildStarting, ea);
        }
        /// <summary> 
        /// Fires when the solution build has been started.
        /// </summary> 
        public static event SolutionBuildStartingEventHandler SolutionBuildStarting { add { AddHandler(CodeRushEventKey.SolutionBuildStarting, value); } remove { RemoveHandler(CodeRushEventKey.SolutionBuildStarting, value); } }
        /// <summary>
        /// This is public but hidden from IntelliSense, like the other public raisers in this
        /// class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnSolutionBuildDone(SolutionBuildDoneEventArgs ea)
        {
            FireHandler(CodeRushEventKey.SolutionBuildDone, ea);
        }
        /// <summary> 
        /// Fires after solution has been built.
        /// </summary> 
        public static event SolutionBuildDoneEventHandler SolutionBuildDone { add { AddHandler(CodeRushEventKey.SolutionBuildDone, value); } remove { RemoveHandler(CodeRushEventKey.SolutionBuildDone, value); } }
        /// <summary>
        /// The raisers marked EditorBrowsable Never are public and callable from outside this
        /// assembly; the attribute only hides them from IntelliSense. The internal raisers below
        /// can only be called from within this assembly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // These three events must fire in this order. CodeRushLoaded goes first with null
            // args. ZenmeRixLoaded then gets the real args. ZenmeRixLoadedEventFired goes last, which
            // is what lets its documentation promise that it comes after the ZenmeRixLoaded handlers
            // return. Subscribers to the first and last keys receive no event args.
            FireHandler(CodeRushEventKey.CodeRushLoaded, null);
            FireHandler(CodeRushEventKey.ZenmeRixLoaded, ea);
            // This is raised only after every ZenmeRixLoaded handler has returned. Handlers that
            // depend on other plug-ins having finished their load work belong here.
            FireHandler(CodeRushEventKey.ZenmeRixLoadedEventFired, null);
        }
        /// <summary> 
        /// Fires when ZenmeRix is loaded.
        /// </summary> 
        public static event ZenmeRixLoadedEventHandler ZenmeRixLoaded { add { AddHandler(CodeRushEventKey.ZenmeRixLoaded, value); } remove { RemoveHandler(CodeRushEventKey.ZenmeRixLoaded, value); } }
        /// <summary>
        /// This event is triggered immediately after the <see cref="EventNexus.ZenmeRixLoaded"/> event handler returns.
        /// </summary>
        public static event DefaultHandler ZenmeRixLoadedEventFired { add { AddHandler(CodeRushEventKey.ZenmeRixLoadedEventFired, value); } remove { RemoveHandler(CodeRushEventKey.ZenmeRixLoadedEventFired, value); } }
        /// <summary>
        /// Calling this raises ZenmeRixUnloading to all subscribers. It is public but hidden from
        /// IntelliSense.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
        {
            FireHandler(CodeRushEventKey.ZenmeRixUnloading, ea);
        }
        /// <summary>
        /// Fires when CodeRush is about to be unloaded.
        /// </summary>
        public static event ZenmeRixUnloadingEventHandler ZenmeRixUnloading { add { AddHandler(CodeRushEventKey.ZenmeRixUnloading, value); } remove { RemoveHandler(CodeRushEventKey.ZenmeRixUnloading, value); } }
        /// <summary>
        /// This raiser takes no arguments; subscribers always receive EventArgs.Empty rather than
        /// null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void OnActiveLanguageChanged()
        {
            // EventArgs.Empty is a shared instance, so handlers must not rely on the args object
            // identifying this particular change.
            FireHandler(CodeRushEventKey.ActiveLanguageChanged, EventArgs.Empty);
        }
        /// <summary>
        /// This event fires when the current document's language changes. It does not fire when a project containing a different language is activated if the activated document uses the previously active language.
        /// </summary> 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event SimpleEventHandler ActiveLanguageChanged { add { AddHandler(CodeRushEventKey.ActiveLanguageChanged, value); } remove { RemoveHandler(CodeRushEventKey.ActiveLanguageChanged, value); } }
        /// <summary>
        /// Handlers run before the editor context menu is shown, so changes they make to the args
        /// can affect the menu.
        /// </summary>
        internal static void OnEditorContextMenuShowing(EditorContextMenuShowingEventArgs ea)
        {
            FireHandler(CodeRushEventKey.EditorContextMenuShowing, ea);
        }
        /// <summary>
        /// This event fires when the editor context menu is about to be shown.
        /// </summary>
        public static event EditorContextMenuShowingEventHandler EditorContextMenuShowing { add { AddHandler(CodeRushEventKey.EditorContextMenuShowing, value); } remove { RemoveHandler(CodeRushEventKey.EditorContextMenuShowing, value); } }
    }
}
