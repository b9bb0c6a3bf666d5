using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeIssues.Core {
	/// <summary>
	/// The code issues engine over the engine's workspace: a document's issues are the warnings and errors its compiler
	/// reports for it (syntax and semantics), by file and position. The active project is the one selected in the
	/// solution explorer when it shows one, else the active document's. While started it follows the workspace: a
	/// changed document that was analyzed is analyzed again, a removed one, project or solution loses its issues.
	/// </summary>
	[Export(typeof(ICodeIssuesEngine))]
	public class CodeIssuesEngine : ICodeIssuesEngine {
		readonly Dictionary<DocumentId, IReadOnlyList<CodeIssue>> issues = new Dictionary<DocumentId, IReadOnlyList<CodeIssue>>();
		bool started;

		[Import]
		public IWorkspaceServices WorkspaceServices { get; set; }

		[Import(AllowDefault = true)]
		public IActiveContextServices ActiveContext { get; set; }

		[Import(AllowDefault = true)]
		public ISolutionExplorerContext SolutionExplorer { get; set; }

		public event EventHandler IssuesChanged;

		public IReadOnlyList<CodeIssue> Issues {
			get {
				lock (issues)
					return issues.Values.SelectMany(list => list).OrderBy(issue => issue.FilePath, StringComparer.OrdinalIgnoreCase).ThenBy(issue => issue.Span.Start).ToArray();
			}
		}

		public void Start() {
			if (started || WorkspaceServices == null)
				return;
			started = true;
			WorkspaceServices.WorkspaceChanged += OnWorkspaceChanged;
		}

		public void Stop() {
			if (!started)
				return;
			started = false;
			WorkspaceServices.WorkspaceChanged -= OnWorkspaceChanged;
		}

		public Solution GetActiveSolution() {
			Solution solution = WorkspaceServices?.GetActiveWorkspace()?.CurrentSolution;
			return solution != null && solution.ProjectIds.Count > 0 ? solution : null;
		}

		public Project GetActiveProject() {
			Solution solution = GetActiveSolution();
			if (solution == null)
				return null;
			if (SolutionExplorer != null && SolutionExplorer.IsVisible) {
				string selected = SolutionExplorer.GetFirstSelectedProjectFullName();
				Project project = solution.Projects.FirstOrDefault(p => !string.IsNullOrEmpty(selected) && string.Equals(p.FilePath, selected, StringComparison.OrdinalIgnoreCase));
				if (project != null)
					return project;
			}
			return GetActiveDocument()?.Project;
		}

		public Document GetActiveDocument() {
			return ActiveContext?.GetActiveDocument();
		}

		public bool CanAnalyzeActiveSolution() {
			return GetActiveSolution() != null;
		}

		public bool CanAnalyzeActiveProject() {
			return GetActiveProject() != null;
		}

		public bool CanAnalyzeActiveDocument() {
			return GetActiveDocument() != null;
		}

		static async Task<IReadOnlyList<CodeIssue>> FindIssuesAsync(Document document) {
			SemanticModel model = document.SupportsSemanticModel ? await document.GetSemanticModelAsync().ConfigureAwait(false) : null;
			if (model == null)
				return new CodeIssue[0];
			return model.GetDiagnostics()
				.Where(diagnostic => diagnostic.Severity >= DiagnosticSeverity.Warning && diagnostic.Location.IsInSource)
				.Select(diagnostic => new CodeIssue(document.Project.Name, document.FilePath ?? document.Name, diagnostic))
				.ToArray();
		}

		public async Task<IReadOnlyList<CodeIssue>> AnalyzeAsync(IEnumerable<Document> documents) {
			var found = new Dictionary<DocumentId, IReadOnlyList<CodeIssue>>();
			foreach (Document document in documents)
				found[document.Id] = await FindIssuesAsync(document).ConfigureAwait(false);
			lock (issues) {
				issues.Clear();
				foreach (KeyValuePair<DocumentId, IReadOnlyList<CodeIssue>> pair in found)
					issues[pair.Key] = pair.Value;
			}
			IssuesChanged?.Invoke(this, EventArgs.Empty);
			return Issues;
		}

		async void Reanalyze(Document document) {
			try {
				IReadOnlyList<CodeIssue> found = await FindIssuesAsync(document).ConfigureAwait(false);
				lock (issues) {
					if (!issues.ContainsKey(document.Id))
						return;
					issues[document.Id] = found;
				}
				IssuesChanged?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception e) {
				Log.SendException(e);
			}
		}

		void Forget(Func<DocumentId, bool> match) {
			bool removed;
			lock (issues) {
				DocumentId[] ids = issues.Keys.Where(match).ToArray();
				foreach (DocumentId id in ids)
					issues.Remove(id);
				removed = ids.Length > 0;
			}
			if (removed)
				IssuesChanged?.Invoke(this, EventArgs.Empty);
		}

		void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e) {
			switch (e.Kind) {
				case WorkspaceChangeKind.DocumentChanged:
				case WorkspaceChangeKind.DocumentReloaded:
					bool analyzed;
					lock (issues)
						analyzed = issues.ContainsKey(e.DocumentId);
					Document document = analyzed ? e.NewSolution.GetDocument(e.DocumentId) : null;
					if (document != null)
						Reanalyze(document);
					break;
				case WorkspaceChangeKind.DocumentRemoved:
					Forget(id => id == e.DocumentId);
					break;
				case WorkspaceChangeKind.ProjectRemoved:
					Forget(id => id.ProjectId == e.ProjectId);
					break;
				case WorkspaceChangeKind.SolutionRemoved:
				case WorkspaceChangeKind.SolutionCleared:
				case WorkspaceChangeKind.SolutionAdded:
					Forget(id => true);
					break;
			}
		}
	}
}
