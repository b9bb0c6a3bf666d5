/*
 * Exported test window engine. It keeps a static reference to itself while started, opens the test
 * runner tool window on demand, and forwards locate requests to the control inside that window.
 * Instance returns this object only between Start and Stop. Start passes the engine, including its
 * imported service properties, to the existing tool window's Start.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.ToolWindows;
using DevExpress.CodeRush.VSTestRunner.UI;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Navigation;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VSTestRunner
{
	[Export(typeof(ITestWindowEngine))]
	public class TestWindowEngine : ITestWindowEngine
	{
		private static TestWindowEngine instance;
		private TestRunnerToolWindow testRunnerToolWindow;

		[Import]
		IPackageToolWindowService ToolWindows { get; set; }

		[Import]
		public ITestRunnerService TestRunnerServices { get; set; }

		[Import]
		public IWorkspaceServices WorkspaceServices { get; set; }

		[Import]
		public ITextDocumentServices DocumentServices { get; set; }

		[Import]
		public IOutcomeCollector OutcomeCollector { get; set; }

		[Import]
		public INavigationService NavigationService { get; set; }

		public TestWindowEngine()
		{
		}

		void CreateAndShowToolWindowIfNeeded()
		{
			// Runs before each show or locate request. The field is overwritten with whatever
			// ShowToolWindow returns, so Control reflects the most recent show.
			testRunnerToolWindow = ToolWindows.ShowToolWindow<TestRunnerToolWindow>(TestRunnerToolWindow.Instance);
		}

		public void Start()
		{
			instance = this;
			// When no tool window instance exists yet, the null-conditional operator skips this
			// call.
			TestRunnerToolWindow.Instance?.Start(this);
		}

		public void Stop()
		{
			instance = null;
		}

		public static TestWindowEngine Instance
		{
			get
			{
				return instance;
			}
		}
		public TestRunnerControl Control
		{
			get
			{
				return testRunnerToolWindow?.Control;
			}
		}

		public void ShowTestRunnerWindow()
		{
			CreateAndShowToolWindowIfNeeded();
		}

		public void LocateTest(TestInfo test)
		{
			CreateAndShowToolWindowIfNeeded();
			if (testRunnerToolWindow != null)
				testRunnerToolWindow.Control.LocateTest(test);
		}

		public void LocateType(TestInfo test)
		{
			CreateAndShowToolWindowIfNeeded();
			if (testRunnerToolWindow != null)
				testRunnerToolWindow.Control.LocateType(test);
		}
	}
}
