using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.VisualStudio.Events;
using DevExpress.CodeRush.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio {
	/// <summary>
	/// The hub of the IDE's events: each Raise method raises the event of its name (a handler that throws is logged,
	/// and the others still run). Started, it listens to the IDE's build, command, project item, main window and
	/// activation events and raises them here.
	/// </summary>
	[Export(typeof(IVSEvents))]
	[Export(typeof(IVSKeyboardEvents))]
	[Export(typeof(IStartable))]
	class VSEvents : IVSEvents, IVSKeyboardEvents, IStartable {
		BuildEvents buildEvents;
		CommandEvents commandEvents;
		ProjectItemsEvents csharpProjectItemsEvents;
		ProjectItemsEvents basicProjectItemsEvents;
		VSWindowEvents windowEvents;
		VsVisualStudioEvents visualStudioEvents;

		[Import(AllowDefault = true)]
		internal IVsServices VsServices { get; set; }

		public int Order => 21;

		public void Start() {
			try {
				buildEvents = new BuildEvents(this, VsServices);
				commandEvents = new CommandEvents(this, VsServices);
				csharpProjectItemsEvents = new ProjectItemsEvents(this, VsServices, "CSharpProjectItemsEvents");
				basicProjectItemsEvents = new ProjectItemsEvents(this, VsServices, "VBProjectItemsEvents");
				windowEvents = new VSWindowEvents(this);
				windowEvents.Start();
				visualStudioEvents = new VsVisualStudioEvents(this, VsServices);
				visualStudioEvents.Start();
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		public void Stop() {
			windowEvents?.Stop();
			visualStudioEvents?.Stop();
			windowEvents = null;
			visualStudioEvents = null;
			buildEvents = null;
			commandEvents = null;
			csharpProjectItemsEvents = null;
			basicProjectItemsEvents = null;
		}

		static void Invoke(Delegate handler, params object[] args) {
			if (handler == null)
				return;
			foreach (Delegate target in handler.GetInvocationList())
				try {
					target.DynamicInvoke(args);
				}
				catch (Exception ex) {
					Log.SendException(ex.InnerException ?? ex);
				}
		}

		public void RaiseVSEditorMouseWheel(EditorMouseEventArgs args) => Invoke(VSEditorMouseWheel, args);
		public void RaiseVSEditorMouseDown(EditorMouseEventArgs args) => Invoke(VSEditorMouseDown, args);
		public void RaiseVSEditorScrolled(EditorScrolledEventArgs args) => Invoke(VSEditorScrolled, args);
		public void RaiseTextViewActivated(IVsTextView vsView) => Invoke(TextViewActivated, new TextViewEventArgs(vsView));
		public void RaiseTextViewDeactivated(IVsTextView vsView) => Invoke(TextViewDeactivated, new TextViewEventArgs(vsView));
		public void RaiseCaretPositionChanged(CaretEventArgs args) => Invoke(CaretPositionChanged, args);
		public void RaiseVisualStudioActivated() => Invoke(VisualStudioActivated, this, EventArgs.Empty);
		public void RaiseVisualStudioDeactivated() => Invoke(VisualStudioDeactivated, this, EventArgs.Empty);
		public void RaiseVisualStudioWindowMoved(WindowMovedEventArgs args) => Invoke(VisualStudioWindowMoved, args);
		public void RaiseVisualStudioWindowSizeChanged(WindowSizeChangedEventArgs args) => Invoke(VisualStudioWindowSizeChanged, args);
		public void RaiseKeyUp(KeyUpEventArgs args) => Invoke(KeyUp, this, args);
		public void RaiseKeyPressed(KeyPressedEventArgs args) => Invoke(KeyPressed, this, args);
		public void RaiseKeyDown(KeyDownEventArgs args) => Invoke(KeyDown, this, args);
		public void RaiseBuildBegin(BuildEventArgs args) => Invoke(BuildBegin, args);
		public void RaiseBuildDone(BuildEventArgs args) => Invoke(BuildDone, args);
		public void RaiseBuildProjectBegin(BuildProjectBeginEventArgs args) => Invoke(BuildProjectBegin, args);
		public void RaiseBuildProjectDone(BuildProjectDoneEventArgs args) => Invoke(BuildProjectDone, args);
		public void RaiseCommandExecuted(CommandExecutedEventArgs args) => Invoke(CommandExecuted, this, args);
		public void RaiseCommandExecuting(CommandExecutingEventArgs args) => Invoke(CommandExecuting, this, args);
		public void RaiseThemeChanged(ThemeChangedEventArgs args) => Invoke(ThemeChanged, args);
		public void RaiseProjectItemAdded(EnvDTE.ProjectItem projectItem) => Invoke(ProjectItemAdded, this, new ProjectItemEventArgs(projectItem));
		public void RaiseProjectItemRemoved(EnvDTE.ProjectItem projectItem) => Invoke(ProjectItemRemoved, this, new ProjectItemEventArgs(projectItem));
		public void RaiseProjectItemRenamed(EnvDTE.ProjectItem projectItem, string oldName) => Invoke(ProjectItemRenamed, this, new ProjectItemRenamedEventArgs(projectItem, oldName));

		public event BuildEventHandler BuildBegin;
		public event BuildEventHandler BuildDone;
		public event BuildProjectBeginHandler BuildProjectBegin;
		public event BuildProjectDoneHandler BuildProjectDone;
		public event EventHandler<CommandExecutingEventArgs> CommandExecuting;
		public event EventHandler<CommandExecutedEventArgs> CommandExecuted;
		public event EventHandler<KeyUpEventArgs> KeyUp;
		public event EventHandler<KeyDownEventArgs> KeyDown;
		public event EventHandler<KeyPressedEventArgs> KeyPressed;
		public event EditorMouseEventHandler VSEditorMouseDown;
		public event EditorMouseEventHandler VSEditorMouseWheel;
		public event EditorScrolledEventHandler VSEditorScrolled;
		public event TextViewActivatedEventHandler TextViewActivated;
		public event TextViewDeactivatedEventHandler TextViewDeactivated;
		public event CaretPositionChangedEventHandler CaretPositionChanged;
		public event EventHandler VisualStudioActivated;
		public event EventHandler VisualStudioDeactivated;
		public event VisualStudioMovedEventHandler VisualStudioWindowMoved;
		public event VisualStudioSizeChangedEventHandler VisualStudioWindowSizeChanged;
		public event ThemeChangedEventHandler ThemeChanged;
		public event EventHandler<ProjectItemEventArgs> ProjectItemAdded;
		public event EventHandler<ProjectItemEventArgs> ProjectItemRemoved;
		public event EventHandler<ProjectItemRenamedEventArgs> ProjectItemRenamed;
	}
}
