using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class IssueWorkerTests
	{
		// The file open in the editor, in a project of the open solution (the document synchronized into its disk file, as
		// the core does when it learns the document's project), checked by the issue UI's worker as it checks a file: the
		// worker checks the project's disk file (the proxy, no nodes of its own) on its thread, with the providers',
		// the code smell engine's and the issue highlighting plug-ins made as the loader makes them; the issues its check reports.
		internal static List<CodeIssue> CheckThroughWorker(string fileName, string text, string language, string projectName, bool buildSymbols = false) {
			string path = Path.Combine(Path.GetTempPath(), fileName);
			System.IO.File.WriteAllText(path, text);
			RefactoringTests.Editor.Open(fileName, text, language);
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			Assert.NotNull(document.FileNode);
			ProjectElement project = new ProjectElement(projectName, Path.Combine(Path.GetTempPath(), projectName + ".csproj"));
			CodeRush.Source.ActiveSolution.AddProject(project);
			SourceFile diskFile = project.AddDiskFile(path);
			diskFile.LoadBuildAction = SourceFileBuildAction.Compile;
			document.SetProjectElement(project);
			// the project's symbols, as its load builds them (a page's script scopes are registered then)
			if (buildSymbols)
				project.BuildProjectSymbols();
			Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
			FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
			state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
			manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
			List<CodeIssue> issues = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			using (CodeIssueProviders providers = new CodeIssueProviders())
			using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn())
			using (ErrorHighlightingPlugIn highlighting = new ErrorHighlightingPlugIn()) {
				CodeIssueWorker worker = new CodeIssueWorker((file, oldIssues, newIssues, aborted) => {
					if (file == diskFile) {
						issues = newIssues == null ? null : new List<CodeIssue>(newIssues);
						done.Set();
					}
				}, new CodeIssueWorkerEnvironmentImpl(CodeIssueUIOptionsImpl.Instance));
				try {
					// the resolver the source tree resolver's plug-in registers
					ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
					worker.Start();
					worker.CheckUnicFile(diskFile);
					Assert.True(done.WaitOne(60000), "the worker reported no check");
				}
				finally {
					worker.Stop();
					ParserServices.UnregisterSourceTreeResolver();
					highlighting.FinalizePlugIn();
					engine.FinalizePlugIn();
					providers.FinalizePlugIn();
				}
			}
			Assert.NotNull(issues);
			return issues;
		}

		// A C# file of a project: the worker's check of its disk file finds the empty catch at its keyword and the unused
		// local at its name (the searchers walk the file's parsed tree, not the proxy's empty children).
		[Fact]
		public void ProjectFileCheckedByTheWorker_FindsEmptyCatchAndUnusedLocal() {
			const string code = "class Cart {\n  int Total() {\n    int spare = 2;\n    try { return Total(); }\n    catch { }\n    return 0;\n  }\n}\n";
			ViewOutlineTests.StartEditor();
			try {
				List<CodeIssue> issues = CheckThroughWorker("WorkerCart.cs", code, "CSharp", "WorkerShop");
				Assert.Equal(new SourceRange(5, 5, 5, 10), Assert.Single(issues, i => i.Message == "Catch block is empty").Range);
				Assert.Contains(issues, i => i.Message == "Unused declaration" && i.Range == new SourceRange(3, 9, 3, 14));
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
