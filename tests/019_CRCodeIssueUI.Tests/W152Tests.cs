using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class W152Tests
	{
		// A page of a project, open in the editor and checked by the issue UI's worker as it checks a file (W147Tests),
		// with the markup languages' plug-in made as the loader makes it: its script's local read before any assignment is
		// reported at the read (the script issue wrappers take the page's language, the script model holds the page's
		// scopes, and the assignment analysis reads the declaration found there); one assigned first is not.
		[Fact]
		public void ProjectPageCheckedByTheWorker_ReportsUnassignedScriptLocal() {
			const string page =
				"<html><body>\n" +
				"<script type=\"text/javascript\">\n" +
				"function total(count) {\n" +
				"  var price;\n" +
				"  var tax;\n" +
				"  tax = count;\n" +
				"  return price + tax;\n" +
				"}\n" +
				"</script>\n" +
				"</body></html>\n";
			W019cTests.StartEditor();
			new BradaLor.HtmlLanguagePlugin();
			try {
				List<CodeIssue> issues = W147Tests.CheckThroughWorker("W152Total.html", page, "HTML", "W152Site", true);
				CodeIssue unassigned = Assert.Single(issues, i => i.Message == "Possibly unassigned variable usage");
				Assert.Equal(new SourceRange(7, 10, 7, 15), unassigned.Range);
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
