using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class BuiltSymbolsIssueWorkerTests
	{
		// IssueWorkerTests' C# file of a project, checked by the worker after the project's symbols were built (as a project load builds
		// them): the unused local is still reported at its name beside the empty catch.
		[Fact]
		public void ProjectFileWithBuiltSymbols_FindsEmptyCatchAndUnusedLocal() {
			const string code = "class Cart {\n  int Total() {\n    int spare = 2;\n    try { return Total(); }\n    catch { }\n    return 0;\n  }\n}\n";
			ViewOutlineTests.StartEditor();
			try {
				List<CodeIssue> issues = IssueWorkerTests.CheckThroughWorker("BuiltSymbolsCart.cs", code, "CSharp", "BuiltSymbolsShop", true);
				Assert.Equal(new SourceRange(5, 5, 5, 10), Assert.Single(issues, i => i.Message == "Catch block is empty").Range);
				Assert.Contains(issues, i => i.Message == "Unused declaration" && i.Range == new SourceRange(3, 9, 3, 14));
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
