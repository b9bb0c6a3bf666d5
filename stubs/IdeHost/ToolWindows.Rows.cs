// Part of the IDE stand-in (see ToolWindows.cs): the user watches what the shown tool windows list. With the core's
// solution-wide code analysis on, a command waits, as the IDE runs on, until the engine's thread has checked the open
// solution's files; with IDEHOST_LOG set, at the run's end each shown tool window's tree lists and tree views give their
// rows to the error output ("Tool window <caption> row: <text>", indented two spaces a level).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace IdeHost
{
	public partial class VsUIShell
	{
		/// <summary>Lists the rows of each shown tool window's tree lists and tree views.</summary>
		internal void ReportRows()
		{
			foreach (ToolWindowFrame frame in _ToolWindows)
				if (frame.Visible && frame.Control != null)
					ReportRows(frame.Caption, frame.Control);
		}

		static void ReportRows(string caption, Control control)
		{
			TreeList list = control as TreeList;
			if (list != null)
				foreach (TreeListNode node in list.Nodes)
					ReportRow(caption, node);
			TreeView view = control as TreeView;
			if (view != null)
				foreach (TreeNode node in view.Nodes)
					ReportRow(caption, node);
			foreach (Control child in control.Controls)
				ReportRows(caption, child);
		}

		static void ReportRow(string caption, TreeListNode node)
		{
			Console.Error.WriteLine("Tool window {0} row: {1}{2}", caption, new string(' ', 2 * node.Level), node.GetDisplayText(0));
			foreach (TreeListNode child in node.Nodes)
				ReportRow(caption, child);
		}

		static void ReportRow(string caption, TreeNode node)
		{
			Console.Error.WriteLine("Tool window {0} row: {1}{2}", caption, new string(' ', 2 * node.Level), node.Text);
			foreach (TreeNode child in node.Nodes)
				ReportRow(caption, child);
		}
	}

	public partial class Ide
	{
		/// <summary>
		/// With IDEHOST_LOG set: what is posted runs (a window's list fills as it was told) until the unit-test service
		/// has searched the tests it was asked for, then the rows are listed.
		/// </summary>
		void ReportToolWindowRows()
		{
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") == null)
				return;
			WaitFor(() => CodeRush.UnitTests == null || CodeRush.UnitTests.ServiceState != DevExpress.CodeRush.Core.Testing.TestServiceState.TestsSearching);
			_UIShell.ReportRows();
		}

		/// <summary>The files that the engine's solution-wide analysis queued as it started and has not checked yet.</summary>
		static readonly HashSet<string> _FilesToCheck = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Follows the code issue engine's solution-wide analysis: as it starts it queues each file of the open solution
		/// that holds no issues yet, as it stops it drops them, and each file's own check ends with CodeIssueChecked (on
		/// the engine's thread).
		/// </summary>
		static void FollowIssueChecks()
		{
			EventNexus.SolutionWideAnalysisStarted += (sender, e) =>
			{
				SolutionElement solution = CodeRush.Source.ActiveSolution;
				if (solution != null)
					lock (_FilesToCheck)
						foreach (SourceFile file in solution.AllFiles)
							if (CodeRush.Issues.CanCheckCodeIssues(file) && !CodeRush.Issues.HasCachedCodeIssues(file))
								_FilesToCheck.Add(file.Name);
			};
			EventNexus.SolutionWideAnalysisStopped += (sender, e) =>
			{
				lock (_FilesToCheck)
					_FilesToCheck.Clear();
			};
			EventNexus.CodeIssueChecked += (sender, e) =>
			{
				if (e.FileNode != null)
					lock (_FilesToCheck)
						_FilesToCheck.Remove(e.FileNode.Name);
			};
		}

		/// <summary>
		/// True once the code issue engine has checked each file of the open solution that it checks, when its
		/// solution-wide analysis is on (else at once).
		/// </summary>
		static bool SolutionIssuesChecked()
		{
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null || !CodeRush.Issues.IsEnabled || !CodeRush.Issues.IsSolutionWide)
				return true;
			// A file may hold issues before its own check (the duplicate-code search caches every file's): each file the
			// analysis queued is to be checked, and the check's queue done (its progress is none again once its last check
			// has run).
			lock (_FilesToCheck)
				if (_FilesToCheck.Count != 0)
					return false;
			if (CodeRush.Issues.CalculationIsActive || CodeRush.Issues.GetWideAnalysisProgressInfo().Percent != 0)
				return false;
			foreach (SourceFile file in solution.AllFiles)
				if (CodeRush.Issues.CanCheckCodeIssues(file) && !CodeRush.Issues.HasCachedCodeIssues(file))
					return false;
			return true;
		}
	}
}
