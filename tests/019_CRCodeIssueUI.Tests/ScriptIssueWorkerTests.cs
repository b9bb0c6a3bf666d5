using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class ScriptIssueWorkerTests
	{
		// A page of a project, open in the editor and checked by the issue UI's worker as it checks a file (IssueWorkerTests),
		// with the markup languages' plug-in made as the loader makes it and the project's symbols built as its load builds
		// them (the script model then holds the page's scopes): a local of its script's function read before any
		// assignment is reported at the read; one assigned first, one declared with a value and a parameter are not, and
		// one assigned on one branch only before the read is (the script issue wrappers take the page's language, and the
		// assignment analysis reads the declaration found in the script model).
		[Fact]
		public void ProjectPageCheckedByTheWorker_ReportsUnassignedScriptLocal() {
			const string page =
				"<html><body>\n" +
				"<script type=\"text/javascript\">\n" +
				"function total(count) {\n" +
				"  var price;\n" +
				"  var tax;\n" +
				"  var fee = 1;\n" +
				"  var rate;\n" +
				"  tax = count;\n" +
				"  if (count > 2) { rate = 3; }\n" +
				"  return price + tax + fee + count + rate;\n" +
				"}\n" +
				"</script>\n" +
				"</body></html>\n";
			ViewOutlineTests.StartEditor();
			new BradaLor.HtmlLanguagePlugin();
			try {
				List<CodeIssue> issues = IssueWorkerTests.CheckThroughWorker("ScriptTotal.html", page, "HTML", "ScriptSite", true);
				List<SourceRange> unassigned = issues.FindAll(i => i.Message == "Possibly unassigned variable usage").ConvertAll(i => i.Range);
				unassigned.Sort((a, b) => a.Start.Offset - b.Start.Offset);
				Assert.Equal(new[] { new SourceRange(10, 10, 10, 15), new SourceRange(10, 38, 10, 42) }, unassigned);
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
