/*
 * Hosts a TestRunnerUserControl inside this WPF control and turns its navigate-to-source requests
 * into editor jumps. Start stores the services, initializes the inner control with the test runner
 * service and the outcome collector, and then subscribes to NavigateToSource. Stop unsubscribes.
 * LocateTest, LocateType and FocusSearchControl pass straight through to the inner control.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.TestRunner.UI;
using DevExpress.CodeRush.TestRunner.UI.ResultControl;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Navigation;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VSTestRunner.UI
{
	/// <summary>
	/// Interaction logic for TestRunnerControl.xaml
	/// </summary>
	public partial class TestRunnerControl : UserControl
	{
		TestRunnerUserControl trControl;
		ITestRunnerService TestRunnerService { get; set; }
		IWorkspaceServices WorkspaceService { get; set; }
		INavigationService Navigation { get; set; }
		internal ITextDocumentServices DocumentServices { get; set; }
		public TestRunnerControl()
		{
			InitializeComponent();
			// The XAML's text box, its splitter and the second grid row are removed before the
			// inner control is added to trHost.
			root.Children.Remove(textBox);
			root.Children.Remove(splitter);
			root.RowDefinitions.RemoveAt(1);
			trControl = new TestRunnerUserControl();
			trControl.IsDebugAllowed = true;
			trHost.Children.Add(trControl);
		}

		void HookEvents()
		{
			trControl.NavigateToSource += ehTrControlNavigateToTestSource;
		}

		void UnHookEvents()
		{
			trControl.NavigateToSource -= ehTrControlNavigateToTestSource;
		}

		/// <summary>
		/// The services this handler uses are assigned only in Start, which is also where the
		/// handler is subscribed. Any exception is logged rather than rethrown to the event raiser.
		/// </summary>
		internal void ehTrControlNavigateToTestSource(object sender, NavToSourceEventArgs e)
		{
			try
			{
				// A test's file path takes precedence over e.File. Without a test, e.Position is
				// used directly: as a line when IsLine is set, and otherwise as a character offset
				// turned into an empty span.
				string file = e.Test != null ? e.Test.FilePath : e.File;
				if (string.IsNullOrEmpty(file))
					return;
				int linePosition = e.Position;
				if (e.Test == null)
				{
					if (e.IsLine)
						Navigation.JumpToSourceLine(file, linePosition, true);
					else
						Navigation.JumpToSource(file, TextSpan.FromBounds(linePosition, linePosition), true);
					return;
				}
				// When a test is present, the jump position comes from the first source location
				// of the symbol the test resolves to in the active workspace, not from e.Position.
				// A missing workspace, document or symbol ends navigation without a jump.
				var workspace = WorkspaceService.GetActiveWorkspace();
				if (workspace == null)
					return;
				var document = workspace.FindDocumentByFileName(file);
				if (document == null)
					return;
				var symbol = e.Test.FindSymbol(document);
				if (symbol == null)
					return;
				linePosition = symbol.Locations.FirstOrDefault().SourceSpan.Start;
				Navigation.JumpToSource(file, TextSpan.FromBounds(linePosition, linePosition), true);
			}
			catch (Exception exception)
			{
				Log.SendException(exception);
			}
		}

		public void Start(ITestRunnerService testRunnerServices, IWorkspaceServices workspaceServices, ITextDocumentServices documentServices, IOutcomeCollector collector, INavigationService navigation)
		{
			TestRunnerService = testRunnerServices;
			WorkspaceService = workspaceServices;
			DocumentServices = documentServices;
			Navigation = navigation;
			trControl.Initialize(TestRunnerService, collector);
			HookEvents();
		}


		public void Stop()
		{
			UnHookEvents();
		}

		public void LocateTest(TestInfo info)
		{
			trControl.LocateTest(info);
		}

		public void LocateType(TestInfo info)
		{
			trControl.LocateType(info);
		}

		public void FocusSearchControl()
		{
			trControl.FocusSearchControl();
		}

		public TestRunnerUserControl Control
		{
			get { return trControl; }
		}
	}
}
