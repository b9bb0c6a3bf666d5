using System;
using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssuesWindow;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class CodeIssuesWindowTests
	{
		// With the providers', the code smell engine's and the issue highlighting plug-ins made as the loader makes them
		// over the started core, the core's check of the C# file open in the editor (its enabled providers) finds its empty
		// catch at the catch keyword; the issue UI paints it with an adornment in the left margin over that range, and once
		// the file's check is reported as the worker reports it (its issues cached by the highlighting plug-in, the core's
		// issue process engine), the Code Issues window's model lists it for the file.
		[Fact]
		public void EmptyCatchOfTheOpenFile_IsPaintedAndListedInTheCodeIssuesWindow() {
			const string code = "class Cart {\n  int Total() {\n    try { return Total(); }\n    catch { }\n    return 0;\n  }\n}\n";
			ViewOutlineTests.StartEditor();
			Assert.NotNull(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiColorConverter).Assembly);
			try {
				RefactoringTests.Editor.Open("Cart.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				SourceFile file = Assert.IsAssignableFrom<SourceFile>(document.FileNode);
				// the file of a project of the open solution (its disk file, which the worker checks and caches it by), as
				// the window lists the solution's files
				ProjectElement project = new ProjectElement("Shop", "/tmp/Shop.csproj");
				CodeRush.Source.ActiveSolution.AddProject(project);
				SourceFile diskFile = project.AddDiskFile(document.FullName);
				diskFile.LoadBuildAction = SourceFileBuildAction.Compile;
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeIssueProviders providers = new CodeIssueProviders())
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn())
				using (ErrorHighlightingPlugIn highlighting = new ErrorHighlightingPlugIn()) {
					IssueCalculationManager window = new IssueCalculationManager();
					try {
						List<CodeIssue> issues = new List<CodeIssue>(CodeRush.Issues.CheckCodeIssues(file));
						CodeIssue issue = Assert.Single(issues, i => i.Message == "Catch block is empty");
						Assert.Equal(new SourceRange(4, 5, 4, 10), issue.Range);

						DecorateCodeIssueEventArgs args = new DecorateCodeIssueEventArgs(document, null, null, issue);
						typeof(EventNexus).GetMethod("OnDecorateCodeIssue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { this, args });
						ViewIssueDocumentAdornment adornment = Assert.IsType<ViewIssueDocumentAdornment>(Assert.Single(args.Adornments["CR_LeftMargin"]));
						Assert.Equal(4, adornment.Start.Row);
						Assert.Equal(5, adornment.Start.Column);
						Assert.Equal(4, adornment.End.Row);
						Assert.Equal(10, adornment.End.Column);

						window.Start();
						highlighting.IssuesCache.CacheCodeIssues(diskFile, issues);
						EventNexus.OnFileChecked(this, new CodeIssuesCheckedEventArgs(new ChangeDescriptorItem(null, diskFile), null, issues));
						Assert.NotNull(window.Issues);
						Assert.Contains(issue, window.Issues[diskFile]);
					}
					finally {
						window.Stop();
						highlighting.FinalizePlugIn();
						engine.FinalizePlugIn();
						providers.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
