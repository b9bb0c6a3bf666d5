using System.Collections.Generic;
using CR_CodeIssueUI;
using CR_CodeIssueUI.Searchers.Members;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.CodeRush.StructuralParser.JavaScript;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class CodeIssueProviderTests
	{
		static List<CodeIssue> Check(BaseCodeIssueSearcher searcher, string code) {
			return Check(searcher, new CSharp30Parser(), LanguageID.CSharp, code, "/src/Cart.cs");
		}
		static List<CodeIssue> Check(BaseCodeIssueSearcher searcher, ParserBase parser, LanguageID language, string code, string fileName) {
			SourceFile file = (SourceFile)parser.ParseString(code);
			file.SetFilePath(fileName);
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new CodeIssueProvider(), file);
			ParserServicesManager.Instance.Register(language);
			try {
				searcher.CheckCodeIssues(ea);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
			}
			return new List<CodeIssue>(ea.Issues);
		}

		// A local of the parsed C# (a declaration statement of the model) initialized with a literal and read once is
		// a hint at its name; one assigned again, one read twice and a field are not.
		[Fact]
		public void TemporaryReadOnce_CanBeInlined() {
			const string code =
				"class Cart {\n" +
				"  int rate = 3;\n" +
				"  int Total(int count) {\n" +
				"    int price = 5;\n" +
				"    int tax = 2;\n" +
				"    tax = count;\n" +
				"    int fee = 1;\n" +
				"    return price * count + tax + fee + fee;\n" +
				"  }\n" +
				"}\n";
			CodeIssue issue = Assert.Single(Check(new CanInlineTemporaryVariableSearcher(), code));
			Assert.Equal(new SourceRange(4, 9, 4, 14), issue.Range);
			Assert.Equal("Can inline temporary variable", issue.Message);
		}

		// A temporary initialized with a call, not a literal, and read once is a hint as well.
		[Fact]
		public void TemporaryInitializedWithACall_CanBeInlined() {
			const string code =
				"class Cart {\n" +
				"  int Count() { return 2; }\n" +
				"  int Total() {\n" +
				"    int count = Count();\n" +
				"    return count * 5;\n" +
				"  }\n" +
				"}\n";
			CodeIssue issue = Assert.Single(Check(new CanInlineTemporaryVariableSearcher(), code));
			Assert.Equal(new SourceRange(4, 9, 4, 14), issue.Range);
		}

		// The suspicious operator searchers (the markup languages' providers) report a loose == in an if's condition of a
		// parsed script (not one outside a condition, nor ===), and a loose != in another.
		[Fact]
		public void LooseOperatorsInConditions_AreReportedForAScript() {
			const string code =
				"function same(a, b) {\n" +
				"  var c = a == b;\n" +
				"  if (a == b && c) { return 1; }\n" +
				"  if (a === b) { return 2; }\n" +
				"  if (a != b) { return 3; }\n" +
				"}\n";
			CodeIssue equal = Assert.Single(Check(new ShadyEqualToOperationUsageSearcher(), new JavaScriptParser(), LanguageID.JavaScript, code, "/src/same.js"));
			Assert.Equal(new SourceRange(3, 7, 3, 13), equal.Range);
			Assert.Equal("Suspicious equal-to operator usage", equal.Message);
			CodeIssue unequal = Assert.Single(Check(new ShadyInequalToOperationUsageSearcher(), new JavaScriptParser(), LanguageID.JavaScript, code, "/src/same.js"));
			Assert.Equal(new SourceRange(5, 7, 5, 13), unequal.Range);
		}
	}
}
