using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssueUI;
using CR_CodeIssueUI.Searchers.Members;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class W96Tests
	{
		// The page's script blocks registered with the script model, as the project's source model cache registers them.
		internal static void RegisterScripts(IElement element) {
			if (element is IHtmlScriptDefinition)
				typeof(ScriptScopeModel).GetMethod("RegisterScript", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ScriptScopeModel.Instance, new object[] { element });
			else
				foreach (IElement child in element.Children)
					RegisterScripts(child);
		}
		// A page's script, cached as the project's source model caches a file (which registers its script scopes), has a
		// local of a function read before any assignment reported at the read; one assigned first, one declared with a
		// value and a parameter are not, nor one assigned on one branch only before a read that is reported.
		[Fact]
		public void ScriptLocalReadBeforeAnyAssignment_IsReported() {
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
			SourceFile file = (SourceFile)new HtmlParser().ParseString(page);
			file.SetFilePath("/src/total.html");
			W96Tests.RegisterScripts(file);
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new CodeIssueProvider(), file);
			ParserServicesManager.Instance.Register(LanguageID.Html);
			try {
				new UnassignedVariableUsageSearcher().CheckCodeIssues(ea);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
			}
			List<CodeIssue> issues = new List<CodeIssue>(ea.Issues);
			Assert.Equal(2, issues.Count);
			Assert.Equal(new SourceRange(10, 10, 10, 15), issues[0].Range);
			Assert.Equal("Possibly unassigned variable usage", issues[0].Message);
			Assert.Equal(new SourceRange(10, 38, 10, 42), issues[1].Range);
		}
	}
}
