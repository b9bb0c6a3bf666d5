using System.Collections.Generic;
using System.Linq;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class UndisposedLocalTests
	{
		// A local of a disposable type (one that implements IDisposable) that is never disposed is an "Undisposed local" at its name; one disposed and one
		// declared in a using are not.
		[Fact]
		public void UndisposedLocal_IsReported() {
			const string code =
				"class Cart {\n" +
				"  void Save() {\n" +
				"    var s = new Store();\n" +
				"    s.Write(1);\n" +
				"  }\n" +
				"  void Load() {\n" +
				"    var t = new Store();\n" +
				"    t.Dispose();\n" +
				"  }\n" +
				"  void Copy() {\n" +
				"    using (var u = new Store()) { u.Write(1); }\n" +
				"  }\n" +
				"}\n" +
				"class Store : System.IDisposable {\n" +
				"  public void Write(int b) { }\n" +
				"  public void Dispose() { }\n" +
				"}\n";
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(code);
			file.SetFilePath("/src/Cart.cs");
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(new CodeIssueProvider(), file);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
			try {
				new LocalIsNotDisposedSearcher().CheckCodeIssues(ea);
			}
			finally {
				ParserServicesManager.Instance.UnRegister();
			}
			CodeIssue issue = Assert.Single(ea.Issues.Cast<CodeIssue>());
			Assert.Equal(new SourceRange(3, 9, 3, 10), issue.Range);
			Assert.Equal("Undisposed local", issue.Message);
		}
	}
}
