/*
 * Declares the shared contracts of duplicate-code analysis: a code-view orientation enum,
 * delegates for removed-item notices, issue-worker results and parameterless actions, and
 * interfaces for the analysis engine, issue UI options and a change-descriptor task context.
 * Nothing here has behaviour; callers and implementers meet only through these signatures. The
 * engine contract covers starting, running and ending analysis, navigating to code, reading cached
 * results, and lifecycle events.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System;
using DevExpress.CodeRush.UserControls;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode {
	/// <summary>
	/// Horizontal and Vertical share the values of Horz and Vert, so comparisons cannot tell the
	/// pairs apart, and a switch cannot list both names of a pair as separate case labels.
	/// </summary>
	public enum CodeViewOrientation {
		Horz,
		Vert,
		// The names the duplicate-code window uses.
		Horizontal = Horz,
		Vertical = Vert
	}
	public delegate void RemovedDuplicateItemsEventHandler(object sender, DuplicateCodeItemsRemovedEventArgs args);
	public interface IDuplicateCodeAnalysisEngine {
		#region solution info
		ISolutionInfo GetSolutionInfo();
		#endregion
		#region progress
		void ForceAnalysis();
		void ForceAnalysis(ITaskProgress progress);
		void ForceAnalysis(ITaskProgress progress, SolutionElement solution);
		bool IsActive { get; }
		/// <summary>
		/// Begin takes progress and solution info and returns the solution element, but
		/// EndSolutionAnalysis takes no arguments, so whatever links the two calls lives inside the
		/// implementing engine.
		/// </summary>
		SolutionElement BeginSolutionAnalysis(ITaskProgress progress, ISolutionInfo solutionInfo);
		void EndSolutionAnalysis();
		#endregion
		#region simple tasks
		void EnqueueTask(SimpleAction taskAction);
		#endregion
		#region analyzing
		/// <summary>
		/// The search result reaches the caller only through the callback; the returned sync object
		/// is the handle to the running task.
		/// </summary>
		ITaskSyncObject SearchForDuplicateCodeAsync(SolutionElement solution, ITaskProgress progress, Action<DuplicateCodeSearchTaskResult> callback);
		#endregion
		#region ui
		void ShowCode(INodeInfo nodeInfo);
		void ShowCodeAndHint(INodeInfo nodeInfo);
		void ShowCode(SourceFile file, DevExpress.CodeRush.StructuralParser.SourceRange range);
		void ShowCodeAndHint(SourceFile file, DevExpress.CodeRush.StructuralParser.SourceRange range);
		void ShowOptions(IWin32Window parent);
		#endregion
		#region commands
		SourceFile FindSourceFile(string filePath);
		DuplicateCodeSearchTaskResult GetCurrentResults();
		SolutionElement GetCurrentResultsSolution();
		bool CheckChangesWereMadeSinceLastCheck();
		void NewResultsFound(DuplicateCodeSearchTaskResult clusters);
		void ResetState();
		bool CanConsolidateCode { get; }
		bool CanSortClustersByConsolidationAvailability { get; }
		event RemovedDuplicateItemsEventHandler DuplicateCodeItemsRemoved;
		event EventHandler NewResultsWereFound;
		event EventHandler Suspended;
		event EventHandler Resumed;
		event EventHandler Started;
		event EventHandler Stopped;
		event EventHandler AnalysisStarted;
		event EventHandler AnalysisStopped;
		#endregion
	}
}
namespace DevExpress.CodeRush.StaticAnalysisTools {
	/// <summary>
	/// One call reports both the previous and the new issues of a single file, and wasAborted marks
	/// a run that did not finish.
	/// </summary>
	public delegate void CodeIssueWorkerCallback(SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted);
	public interface ICodeIssueUIOptions {
		bool SkipFileByMask(string fileName);
		bool SkipFileCheck(string fullName, string projectFullName);
		bool IsEnabled { get; }
		bool IsSolutionWide { get; }
		bool ShowProjectBar { get; }
		bool ShowRightMarginBar { get; }
		bool CheckDesignerGeneratedFiles { get; }
		bool CheckXAMLFiles { get; }
	}
	public delegate void SimpleAction();
	/// <summary>
	/// Every property is settable, so a task can switch the active file, descriptor or resolver
	/// while it runs.
	/// </summary>
	public interface IChangeDescriptorItemTaskContext {
		ChangeDescriptor ActiveDescriptor { get; set; }
		string ActiveFile { get; set; }
		string ActiveFilePath { get; set; }
		bool CalculationIsActive { get; set; }
		bool IsAborted { get; set; }
		ScopeReferencesResolver ActiveResolver { get; set; }
	}
}
