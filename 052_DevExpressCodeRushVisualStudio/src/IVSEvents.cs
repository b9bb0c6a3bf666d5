/*
 * Pairs each Raise method with an event on the same subject. Whatever observes Visual Studio
 * pushes notifications in through the Raise methods, and other code subscribes to the events. The
 * subjects are editor mouse and scroll, caret, text view activation, keys, builds, commands,
 * theme, the main window and project items.
 */
using System;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.Win32;
using EnvDTE80;

namespace DevExpress.CodeRush.VisualStudio
{
    public interface IVSEvents
    {
        void RaiseVSEditorMouseWheel(EditorMouseEventArgs args);
        void RaiseVSEditorMouseDown(EditorMouseEventArgs args);
        void RaiseVSEditorScrolled(EditorScrolledEventArgs args);
        /// <summary>
        /// These take the raw IVsTextView, while the matching events deliver TextViewEventArgs, so
        /// the view has to be wrapped in arguments before subscribers see it.
        /// </summary>
        void RaiseTextViewActivated(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView);
        void RaiseTextViewDeactivated(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView);
        void RaiseCaretPositionChanged(CaretEventArgs args);
        /// <summary>
        /// Activation of the whole Visual Studio window carries no arguments, and its events are
        /// plain EventHandler.
        /// </summary>
        void RaiseVisualStudioActivated();
        void RaiseVisualStudioDeactivated();
        void RaiseVisualStudioWindowMoved(WindowMovedEventArgs args);
        void RaiseVisualStudioWindowSizeChanged(WindowSizeChangedEventArgs args);
        void RaiseKeyUp(KeyUpEventArgs args);
        void RaiseKeyPressed(KeyPressedEventArgs args);
        void RaiseKeyDown(KeyDownEventArgs args);
        void RaiseBuildBegin(BuildEventArgs args);
        void RaiseBuildDone(BuildEventArgs args);
        void RaiseBuildProjectBegin(BuildProjectBeginEventArgs args);
        void RaiseBuildProjectDone(BuildProjectDoneEventArgs args);
        void RaiseCommandExecuted(CommandExecutedEventArgs args);
        void RaiseCommandExecuting(CommandExecutingEventArgs args);
        void RaiseThemeChanged(ThemeChangedEventArgs args);
        /// <summary>
        /// Project item notifications also take raw DTE items, while their events use
        /// ProjectItemEventArgs or ProjectItemRenamedEventArgs.
        /// </summary>
        void RaiseProjectItemAdded(EnvDTE.ProjectItem projectItem);
        void RaiseProjectItemRemoved(EnvDTE.ProjectItem projectItem);
        void RaiseProjectItemRenamed(EnvDTE.ProjectItem projectItem, string oldName);

        /// <summary>
        /// Events come in two styles. The single-argument delegates from VSEventsDelegates carry no
        /// sender. Standard EventHandler forms are used for commands, keys, Visual Studio
        /// activation and project items.
        /// </summary>
        event BuildEventHandler BuildBegin;
        event BuildEventHandler BuildDone;
        event BuildProjectBeginHandler BuildProjectBegin;
        event BuildProjectDoneHandler BuildProjectDone;
        event EventHandler<CommandExecutingEventArgs> CommandExecuting;
        event EventHandler<CommandExecutedEventArgs> CommandExecuted;
        event EventHandler<KeyUpEventArgs> KeyUp;
        event EventHandler<KeyDownEventArgs> KeyDown;
        event EventHandler<KeyPressedEventArgs> KeyPressed;
        event EditorMouseEventHandler VSEditorMouseDown;
        event EditorMouseEventHandler VSEditorMouseWheel;
        event EditorScrolledEventHandler VSEditorScrolled;
        event TextViewActivatedEventHandler TextViewActivated;
        event TextViewDeactivatedEventHandler TextViewDeactivated;
        event CaretPositionChangedEventHandler CaretPositionChanged;
        event EventHandler VisualStudioActivated;
        event EventHandler VisualStudioDeactivated;
        event VisualStudioMovedEventHandler VisualStudioWindowMoved;
        event VisualStudioSizeChangedEventHandler VisualStudioWindowSizeChanged;
        event ThemeChangedEventHandler ThemeChanged;
        event EventHandler<ProjectItemEventArgs> ProjectItemAdded;
        event EventHandler<ProjectItemEventArgs> ProjectItemRemoved;
        event EventHandler<ProjectItemRenamedEventArgs> ProjectItemRenamed;
    }
}
