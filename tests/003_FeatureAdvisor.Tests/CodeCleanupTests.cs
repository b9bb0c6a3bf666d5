using CR_CodeCleanup;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace FeatureAdvisorTests
{
	public class CodeCleanupTests
	{
		/// <summary>Parses the C# code, runs the cleanup rule over the file and writes the file's code again.</summary>
		static string Cleanup(CodeCleanupRuleBase rule, string code)
		{
			LanguageElement file = new CSharp30Parser().ParseString(code);
			return Squeeze(new CSharpCodeGen().GenerateCode(rule.Apply(file)));
		}
		static string Squeeze(string code)
		{
			return System.Text.RegularExpressions.Regex.Replace(code, @"\s+", " ").Trim();
		}

		[Fact]
		public void ForceBraces_PutsTheBranchesOfIfElseInBlocks()
		{
			string code = Cleanup(new ForceBracesInIfElseStatements(), "class C { void M(bool x) { if (x) Go(); else Stop(); } }");
			Assert.Contains("if (x) { Go(); } else { Stop(); }", code);
		}

		[Fact]
		public void EmptyStringLiteral_BecomesStringEmptyExceptWhereAConstantIsNeeded()
		{
			string code = Cleanup(new PrimitiveEmptyStringToStringEmpty(), "class C { const string K = \"\"; string s = \"\"; string t = \"a\"; }");
			Assert.Contains("const string K = \"\";", code);
			Assert.Contains("string s = string.Empty;", code);
			Assert.Contains("string t = \"a\";", code);
		}

		[Fact]
		public void EmptyStringLiteral_StaysInACaseLabel()
		{
			string code = Cleanup(new PrimitiveEmptyStringToStringEmpty(), "class C { void M(string s) { switch (s) { case \"\": s = \"\"; break; } } }");
			Assert.Contains("case \"\":", code);
			Assert.Contains("s = string.Empty;", code);
		}

		[Fact]
		public void UnreachableCode_AfterAReturnIsRemoved()
		{
			string code = Cleanup(new RemoveUnreachableCode(), "class C { int M() { Go(); return 1; Stop(); } void N() { Go(); return; Stop(); } }");
			Assert.Contains("Go(); return 1; }", code);
			Assert.DoesNotContain("Stop", code);
			Assert.DoesNotContain("return;", code);
		}
	}
}
