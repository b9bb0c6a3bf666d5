/*
 * Keeps naming statistics in step with the active workspace. On start it subscribes to workspace
 * changes and collects every project of the current solution. After that it collects whole
 * solutions or single projects as they change, and it clears all statistics when the solution goes
 * away or the monitor stops.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	[Export(typeof(IStartable))]
	public class NamingSuggestionsStatsWorkspaceMonitor : IStartable {
		[Import]
		internal IWorkspaceServices WorkspaceService { get; set; }
		[Import]
		internal INamingSuggestionsStatsService StatsService { get; set; }
		public int Order { get { return 991; } }
		/// <summary>
		/// Exceptions are caught and logged here because an async void handler returns no task
		/// through which they could be observed.
		/// </summary>
		async void ehWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			try {
				Solution solution = e.NewSolution;
				// Change kinds not listed here, such as document edits, are ignored.
				switch(e.Kind) {
					case WorkspaceChangeKind.SolutionChanged:
					case WorkspaceChangeKind.SolutionAdded:
					case WorkspaceChangeKind.SolutionReloaded:
						await StartCollectingStats(solution).ConfigureAwait(false);
						break;
					case WorkspaceChangeKind.ProjectAdded:
					case WorkspaceChangeKind.ProjectChanged:
						await StatsService.CollectProject(solution.GetProject(e.ProjectId)).ConfigureAwait(false);
						break;
					case WorkspaceChangeKind.ProjectRemoved:
						// don't remove stats when project removed
						break;
					case WorkspaceChangeKind.SolutionCleared:
						ClearStats();
						break;
					case WorkspaceChangeKind.SolutionRemoved:
						ClearStats();
						break;
				}
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
		async Task StartCollectingStats(Solution solution) {
			if(solution == null)
				return;
			// Projects are collected one at a time, and each is awaited before the next starts.
			foreach(var project in solution.Projects) {
				await StatsService.CollectProject(project).ConfigureAwait(false);
			}
		}
		void ClearStats() {
			StatsService.ClearAll();
		}
		public async void Start() {
			try {
				// Subscribing before the initial pass means changes made during that pass still
				// reach the handler.
				WorkspaceService.WorkspaceChanged += ehWorkspaceChanged;
				await StartCollectingStats(WorkspaceService.GetActiveWorkspace()?.CurrentSolution).ConfigureAwait(false);
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
		public void Stop() {
			try {
				WorkspaceService.WorkspaceChanged -= ehWorkspaceChanged;
				ClearStats();
			}
			catch(System.Exception ex) {
				Log.SendException(ex);
			}
		}
	}
}
