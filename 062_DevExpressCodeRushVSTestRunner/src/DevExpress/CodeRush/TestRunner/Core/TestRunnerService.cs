using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TestRunner.Data;
using DevExpress.CodeRush.VSTestRunner;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>
	/// The engine's test runner service: keeps the tests found in the workspace's documents, per assembly (project) and
	/// file. Started by the engine, it has the workspace monitor find the open solution's tests and follow the
	/// workspace's changes; the first change starts the test window engine. A test found again (same type and name)
	/// keeps its state and last result.
	/// </summary>
	[Export(typeof(ITestRunnerService))]
	[Export(typeof(IStartable))]
	public class TestRunnerService : IStandaloneTestRunnerService, IStartable {
		readonly Dictionary<string, Dictionary<string, IReadOnlyList<TestInfo>>> tests = new Dictionary<string, Dictionary<string, IReadOnlyList<TestInfo>>>(StringComparer.Ordinal);
		readonly TestRunnerWorkspaceMonitor monitor = new TestRunnerWorkspaceMonitor();
		CancellationTokenSource abortSource = new CancellationTokenSource();

		[Import]
		public IWorkspaceServices WorkspaceServices { get; set; }

		[Import(AllowDefault = true)]
		public ITestWindowEngine TestWindowEngine { get; set; }

		public event EventHandler TestsChanged;

		public int Order => 1000;

		public void Start() {
			monitor.Start(this, WorkspaceServices, () => TestWindowEngine?.Start());
		}

		public void Stop() {
			monitor.Stop();
			Abort();
			TestWindowEngine?.Stop();
		}

		public IReadOnlyList<TestInfo> Tests {
			get {
				lock (tests)
					return tests.Values.SelectMany(files => files.Values).SelectMany(list => list).ToArray();
			}
		}

		void RaiseTestsChanged() {
			TestsChanged?.Invoke(this, EventArgs.Empty);
		}

		public void ClearTests() {
			lock (tests)
				tests.Clear();
			RaiseTestsChanged();
		}

		public void Abort() {
			CancellationTokenSource old = Interlocked.Exchange(ref abortSource, new CancellationTokenSource());
			old.Cancel();
		}

		/// <summary>The file's tests become those found; one of the same key that was known before is kept as it was.</summary>
		void SetFileTests(string assemblyName, string filePath, IEnumerable<TestInfo> found) {
			if (assemblyName == null || filePath == null)
				return;
			if (!tests.TryGetValue(assemblyName, out Dictionary<string, IReadOnlyList<TestInfo>> files))
				tests[assemblyName] = files = new Dictionary<string, IReadOnlyList<TestInfo>>(StringComparer.OrdinalIgnoreCase);
			files.TryGetValue(filePath, out IReadOnlyList<TestInfo> known);
			var result = new List<TestInfo>();
			foreach (TestInfo test in found) {
				TestInfo old = known?.FirstOrDefault(t => t.Key == test.Key);
				if (old != null)
					old.Span = test.Span;
				result.Add(old ?? test);
			}
			if (result.Count > 0)
				files[filePath] = result;
			else
				files.Remove(filePath);
		}

		public Task DiscoverDocument(string assemblyName, string filePath, DocumentChangesAnalyzer analyzer) {
			lock (tests)
				SetFileTests(assemblyName, filePath, analyzer.Tests);
			RaiseTestsChanged();
			return Task.CompletedTask;
		}

		public void RemoveDocument(string assemblyName, string filePath) {
			lock (tests)
				SetFileTests(assemblyName, filePath, Enumerable.Empty<TestInfo>());
			RaiseTestsChanged();
		}

		public void RemoveProject(string assemblyName) {
			if (assemblyName == null)
				return;
			lock (tests)
				tests.Remove(assemblyName);
			RaiseTestsChanged();
		}

		async Task<bool> DiscoverProjects(IEnumerable<Project> projects, CancellationToken token) {
			var found = new List<KeyValuePair<Document, IReadOnlyList<TestInfo>>>();
			foreach (Project project in projects)
				foreach (Document document in project.Documents) {
					token.ThrowIfCancellationRequested();
					found.Add(new KeyValuePair<Document, IReadOnlyList<TestInfo>>(document, await TestFinder.FindTestsAsync(document, token).ConfigureAwait(false)));
				}
			lock (tests) {
				if (token.IsCancellationRequested)
					return false;
				foreach (string assemblyName in found.Select(pair => pair.Key.Project.AssemblyName).Distinct())
					if (tests.TryGetValue(assemblyName, out Dictionary<string, IReadOnlyList<TestInfo>> files))
						foreach (string filePath in files.Keys.ToArray())
							if (!found.Any(pair => pair.Key.Project.AssemblyName == assemblyName && string.Equals(pair.Key.FilePath, filePath, StringComparison.OrdinalIgnoreCase)))
								files.Remove(filePath);
				foreach (KeyValuePair<Document, IReadOnlyList<TestInfo>> pair in found)
					SetFileTests(pair.Key.Project.AssemblyName, pair.Key.FilePath, pair.Value);
			}
			RaiseTestsChanged();
			return true;
		}

		async Task Discover(Func<Solution, IEnumerable<Project>> select) {
			Solution solution = WorkspaceServices?.GetActiveWorkspace()?.CurrentSolution;
			if (solution == null)
				return;
			try {
				await DiscoverProjects(select(solution), abortSource.Token).ConfigureAwait(false);
			}
			catch (OperationCanceledException) {
			}
		}

		public Task DiscoverAllTests() {
			return Discover(solution => solution.Projects);
		}

		public Task DiscoverProject(string assemblyName) {
			return Discover(solution => solution.Projects.Where(project => project.AssemblyName == assemblyName));
		}
	}
}
