/*
 * Exported through MEF as the window-level engine, it holds the services that the tool window
 * passes to its view model and routes analysis commands to the Code Issues tool window. Start
 * publishes the static Instance and starts any existing window, and Stop reverses that. Analysis
 * calls run synchronously on the synchronization context captured at construction. They show or
 * create the window first and then act on it, while navigation calls go straight to the cached
 * window.
 */
using DevExpress.CodeRush.CodeIssues.Core;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis;
using System;
using System.ComponentModel.Composition;
using System.Threading;
namespace DevExpress.CodeRush.VSCodeIssues {
	[Export(typeof(ICodeIssuesWindowEngine))]
	public class CodeIssuesWindowEngine : ICodeIssuesWindowEngine {
		[Import]
		public IPackageToolWindowService ToolWindows { get; set; }
		[Import]
		public ICodeIssuesEngine CodeIssuesEngine { get; set; }
		[Import]
		public IFontAndColorServices FontAndColorService { get; set; }
		[Import]
		public IOptionsStorageService OptionsStorageService { get; set; }
		[Import]
		public IOptionServices OptionsService { get; set; }
		public SynchronizationContext SynchronizationContext { get; set; }
		static CodeIssuesWindowEngine instance;
		ICodeIssuesToolWindow toolWindow;
		public CodeIssuesWindowEngine() {
			// Captured on the constructing thread; with no current context the base
			// SynchronizationContext is used, whose Send runs the callback directly on the calling
			// thread.
			SynchronizationContext = SynchronizationContext.Current;
			if (SynchronizationContext == null)
				SynchronizationContext = new SynchronizationContext();
		}
		void CreateAndShowToolWindowIfNeeded() {
			if (ToolWindows != null)
				toolWindow = ToolWindows.ShowToolWindow<CodeIssuesToolWindow>(CodeIssuesToolWindow.Instance);
		}
		void StartToolWindow() {
			// Picks up a window created earlier; if none exists yet, the cache stays null until a
			// show call creates one.
			toolWindow = CodeIssuesToolWindow.Instance;
			if (toolWindow != null)
				toolWindow.Start();
		}
		void StopToolWindow() {
			if (toolWindow != null)
				toolWindow.Stop();
		}
		void ShowAndRunToolWindowAction(Action<ICodeIssuesToolWindow> action) {
			RunAction(() => {
				CreateAndShowToolWindowIfNeeded();
				if (toolWindow != null)
					action(toolWindow);
			});
		}
		void RunAction(Action action) {
			if (action == null)
				return;
			// Send waits until the action has run on the captured context, with the action wrapped
			// in Log.TryCatch.
			SynchronizationContext.Send(s => Log.TryCatch(action), null);
		}
		public void Start() {
			instance = this;
			StartToolWindow();
		}
		public void Stop() {
			StopToolWindow();
			instance = null;
		}
		public void ShowCodeIssuesWindow() {
			RunAction(CreateAndShowToolWindowIfNeeded);
		}
		public bool CanAnalyzeActiveSolution() {
			// Availability depends only on the core engine, not on whether the window exists.
			if (CodeIssuesEngine == null)
				return false;
			return CodeIssuesEngine.CanAnalyzeActiveSolution();
		}
		public void AnalyzeActiveSolution() {
			ShowAndRunToolWindowAction(toolWindow => toolWindow.AnalyzeActiveSolution());
		}
		public bool CanAnalyzeActiveProject() {
			if (CodeIssuesEngine == null)
				return false;
			return CodeIssuesEngine.CanAnalyzeActiveProject();
		}
		public void AnalyzeActiveProject() {
			ShowAndRunToolWindowAction(toolWindow => toolWindow.AnalyzeActiveProject());
		}
		public bool CanAnalyzeActiveDocument() {
			if (CodeIssuesEngine == null)
				return false;
			return CodeIssuesEngine.CanAnalyzeActiveDocument();
		}
		public void AnalyzeActiveDocument() {
			ShowAndRunToolWindowAction(toolWindow => toolWindow.AnalyzeActiveDocument());
		}
		public void AnalyzeProject(Project project) {
			ShowAndRunToolWindowAction(toolWindow => toolWindow.AnalyzeProject(project));
		}
		public void AnalyzeDocument(Document document) {
			ShowAndRunToolWindowAction(toolWindow => toolWindow.AnalyzeDocument(document));
		}
		public object SelectPreviousLocation() {
			// Runs on the calling thread against the cached window and returns null or false until
			// Start or a show call has cached one.
			if (toolWindow == null)
				return null;
			return toolWindow.SelectPreviousLocation();
		}
		public object SelectNextLocation() {
			if (toolWindow == null)
				return null;
			return toolWindow.SelectNextLocation();
		}
		public bool CanSelectNextLocation() {
			if (toolWindow == null)
				return false;
			return toolWindow.CanSelectNextLocation();
		}
		public bool CanSelectPreviousLocation() {
			if (toolWindow == null)
				return false;
			return toolWindow.CanSelectPreviousLocation();
		}
		public static CodeIssuesWindowEngine Instance { get { return instance; } }
	}
}
