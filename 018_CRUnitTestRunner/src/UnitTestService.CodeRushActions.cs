/*
 * Turns editor, Solution Explorer and toolbar commands into test runs, debug sessions, aborts,
 * runner-window display and coverage navigation. Most handlers pick a scope and pass it to an
 * Execute or Debug overload, which turns it into per-project filters and ends in Run. The scope
 * can be the element at the caret, the active class, the selected project or projects, the
 * selected files, the failed tests, a category list or the whole solution. Four handlers return at
 * once while tests are being collected or a run is already started. The caret-based handlers get
 * the same guard from ExecuteItemAtElement, and the rest rely on the Pending check in Run and in
 * the filter builders. One category handler serves both the run and the debug action and chooses
 * between them by the invoking action's name.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using LogAgent = DevExpress.CodeRush.Diagnostics.Core.Log;

namespace CR_UnitTestRunner
{
	partial class UnitTestService
	{
		/// <summary>
		/// GetActiveValidElement climbs from the caret node to the nearest type, member, namespace
		/// or field; the two false flags mean a plain run, with no debugging and no coverage.
		/// </summary>
		private void actRunTest_Execute(ExecuteEventArgs ea)
		{
			IElement element = GetActiveValidElement();
			ExecuteItemAtElement(element, false, false);
		}

		private void actDebugTest_Execute(ExecuteEventArgs ea)
		{
			IElement element = GetActiveValidElement();
			ExecuteItemAtElement(element, true, false);
		}

		private void actRunCategory_Execute(ExecuteEventArgs ea)
		{
			// The run-category and debug-category actions are both wired to this handler, so the
			// parameter list comes from whichever action fired.
			DevExpress.CodeRush.Core.ParameterCollection pars = ea.Action.Parameters;
			if (pars == null || pars.Count == 0)
				return;
			
			DevExpress.CodeRush.Core.Parameter par = pars["Category"];
			if (par == null || string.IsNullOrEmpty(par.ValueAsStr))
			{
				return;
			}

			TestFiltersByProject filters = new TestFiltersByProject();
			// Categories are separated by semicolons, so "Fast;Smoke" yields two names and each
			// supported project gets one CategoryTestFilter holding both; an empty segment, as in
			// "Fast;;Smoke", is passed on as an empty name.
			GetTestFiltersByProject(par.ValueAsStr.Split(new char[] { ';' }), filters);
			// Only the run-category action executes; any other action that reaches this handler,
			// which is the debug-category one, debugs.
			if (ea.Action.ActionName == actRunCategory.ActionName)
				Execute(filters);
			else
				Debug(filters);
		}

		private void actRunSolutionTests_Execute(ExecuteEventArgs ea)
		{
			if (_Updating || ServiceState == DevExpress.CodeRush.Core.Testing.TestServiceState.TestsStarted)
				return;

			ISolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;

			Execute(solution);
		}

		private void actRunProjectTests_Execute(ExecuteEventArgs ea)
		{
			if (_Updating || ServiceState == DevExpress.CodeRush.Core.Testing.TestServiceState.TestsStarted)
				return;

			// GetSelectedProject prefers the active text document's project over the Solution
			// Explorer selection; a null project adds no filter, so nothing runs.
			Execute(GetSelectedProject());
		}

		private void actRunMultiProject_Execute(ExecuteEventArgs ea)
		{
			if (_Updating || ServiceState == DevExpress.CodeRush.Core.Testing.TestServiceState.TestsStarted)
				return;

			IEnumerable<IProjectElement> projects = GetSelectedProjects();
			// All selected projects share one filter set, so they go through a single build and
			// run. A project that does not build in the active configuration shows an error and is
			// left out, while the others still run.
			TestFiltersByProject filters = new TestFiltersByProject();
			foreach (IProjectElement project in projects)
			{
				GetTestFiltersByProject(project, filters);
			}
			Execute(filters);
		}

		private void actRunTestsAtCursor_Execute(ExecuteEventArgs ea)
		{
			ExecuteItemAtElement(GetActiveValidElement(), false, false);
		}

		private void actRunFileTests_Execute(ExecuteEventArgs ea)
		{
			if (_Updating || ServiceState == DevExpress.CodeRush.Core.Testing.TestServiceState.TestsStarted)
				return;

			// Passing true re-queues each selected compilable file for test search and waits for
			// that search, so the test list matches the current file contents. Null means no known
			// test lives in the selection.
			List<SourceFile> files = GetSelectedProjectItemsWithTests(true);
			if (files == null || files.Count == 0)
				return;

			if (InternalTests == null || InternalTests.Count == 0)
				return;

			RunTests(files);
		}

		private void actDebugTestsAtCursor_Execute(ExecuteEventArgs ea)
		{
			ExecuteItemAtElement(GetActiveValidElement(), true, false);
		}

		private void actRepeatLastTests_Execute(ExecuteEventArgs ea)
		{
			RepeatLastTests();
		}

		/// <summary>
		/// Invoked when a code-view button is positioned; the container's test buttons are put back
		/// into their fixed order.
		/// </summary>
		private void actCodeViewButton_PositionMenuButton(PositionMenuButtonEventArgs ea)
		{
			SortCodeViewButtons(ea.Container);
		}

		private void actDebugFailedTests_Execute(ExecuteEventArgs ea)
		{
			// GetFailedTests collects the tests whose status is Failed or FailedWithChanges.
			Debug(GetFailedTests());
		}

		private void actRunFailedTests_Execute(ExecuteEventArgs ea)
		{
			Execute(GetFailedTests());
		}

		private void actDebugCurrentClass_Execute(ExecuteEventArgs ea)
		{
			ITypeElement activeClass = CodeRush.Source.ActiveClass;
			// With no active class the filter builder adds nothing, and Run ignores the empty
			// filter set.
			Debug(activeClass);
		}

		private void actRunCurrentClass_Execute(ExecuteEventArgs ea)
		{
			ITypeElement activeClass = CodeRush.Source.ActiveClass;
			Execute(activeClass);
		}

		private void actDebugSolution_Execute(ExecuteEventArgs ea)
		{
			ISolutionElement solution = CodeRush.Source.ActiveSolution;
			Debug(solution);
		}

		private void actShowUnitTestRunner_Execute(ExecuteEventArgs ea)
		{
			TestRunnerWindow.ShowWindow();
		}

		private void actStopTests_Execute(ExecuteEventArgs ea)
		{
			AbortTestRun();
		}

		private void actShowCoverageAtCursor_Execute(ExecuteEventArgs ea)
		{
			try
			{
				// Coverage navigation is delegated to the coverage window engine singleton; when
				// that engine does not exist, the command is left unhandled.
				CR_ContinuousTesting.CodeCoverage.CodeCoverageWindowEngine engine = CR_ContinuousTesting.CodeCoverage.CodeCoverageWindowEngine.Instance;
				if (engine == null)
					return;

				engine.LocateActive();
				ea.Handled = true;
			}
			catch (Exception ex)
			{
				LogAgent.SendException(ex);
				// A failure while locating is logged, and Handled is set to false so the command
				// is not reported as handled.
				ea.Handled = false;
			}
		}
	}
}
