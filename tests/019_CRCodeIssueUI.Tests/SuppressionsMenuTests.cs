using System;
using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class SuppressionsMenuTests
	{
		// The code issue's suppressions menu (the code fix hint's "suppress" link and the Show Issue Suppression Options
		// action): for an issue of the C# file open in the editor, which no solution holds, the suppression plug-in's item
		// lists no scope to suppress the issue's provider in (the file has no location in a solution), and does not throw.
		[Fact]
		public void SuppressionsMenu_OfAnIssueOfAFileInNoSolution_ListsNoScope() {
			const string code = "class Cart {\n  private virtual int Total() { return 0; }\n}\n";
			ViewOutlineTests.StartEditor();
			try {
				RefactoringTests.Editor.Open("Suppress.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				SourceFile file = Assert.IsAssignableFrom<SourceFile>(document.FileNode);
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeIssueProviders providers = new CodeIssueProviders())
				using (IssueSuppressionPlugIn suppression = new IssueSuppressionPlugIn())
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
					try {
						CodeIssueProvider provider = CodeIssueProviderList.Get("Virtual member cannot be private");
						CodeIssue issue = Assert.Single(new List<CodeIssue>(provider.GetCodeIssues(file)));
						SuppressionItem item = IssueSuppressionPlugIn.GetSuppresionItem(issue);
						Assert.NotNull(item);
						Assert.Empty(item.Items);
					}
					finally {
						engine.FinalizePlugIn();
						suppression.FinalizePlugIn();
						providers.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		// A file's place in the solution, which the suppressions are kept by: none for a parsed file while no solution is
		// open (the core not started), and no exception.
		[Fact]
		public void FileLocation_WithoutASolution_IsNone() {
			SourceFile file = (SourceFile)new DevExpress.CodeRush.StructuralParser.CSharp.CSharp30Parser().ParseString("class Cart { }\n");
			file.Name = "/src/Cart.cs";
			Assert.Null(ScopeLocation.GetFileLocation(file));
		}
	}
}
