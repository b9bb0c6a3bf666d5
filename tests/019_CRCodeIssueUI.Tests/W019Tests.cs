using System.Collections.Generic;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class W019Tests
	{
		static List<CodeIssue> Check(BaseCodeIssueSearcher searcher, string code) {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(code);
			file.Name = "/src/Cart.cs";
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new CodeIssueProvider(), file);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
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
	}
}
