using CR_CodeCleanup;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace FeatureAdvisorTests
{
	/// <summary>The cleanup rules that read the tokens 082 records for each element (CR_CodeCleanup).</summary>
	public class TokenCleanupRuleTests
	{
		static string Cleanup(CodeCleanupRuleBase rule, string code)
		{
			LanguageElement file = new CSharp30Parser().ParseString(code);
			return new CSharpCodeGen().GenerateCode(rule.Apply(file)).Replace("\r\n", "\n").Trim();
		}

		[Fact]
		public void RemoveAllComments_KeepsTheCodeAndTheXmlComments()
		{
			string code = Cleanup(new RemoveAllComments(), "class C\n{\n  // counter\n  int n; /* trailing */\n  /// <summary>Runs.</summary>\n  void Run()\n  {\n    n++; // up\n  }\n}");
			Assert.Equal("class C\n{\n\tint n;\n\t/// <summary>Runs.</summary>\n\tvoid Run()\n\t{\n\t\tn++;\n\t}\n}", code);
		}

		/// <summary>A comment after an item's comma moves with the item; the last item keeps the last one's missing comma.</summary>
		[Fact]
		public void SortEnumElements_OrdersTheItemsByNameWithTheirComments()
		{
			string code = Cleanup(new SortEnumElements(), "enum E\n{\n  Red = 2, // warm\n  Blue = 1,\n  Green = 3\n}");
			Assert.Equal("enum E\n{\n\tBlue = 1,\n\tGreen = 3,\n\tRed = 2\n\t// warm\n}", code);
		}

		/// <summary>A field takes the private it had by default; a local, whose visibility is fixed, takes none.</summary>
		[Fact]
		public void UseExplicitPrivateModifier_MarksMembersButNotLocals()
		{
			string code = Cleanup(new UseExplicitPrivateModifier(), "class C\n{\n  int n;\n  int P { get; set; }\n  public void Run()\n  {\n    int k = 1;\n  }\n}");
			Assert.Contains("private int n;", code);
			Assert.Contains("private int P { get; set; }", code);
			Assert.Contains("int k = 1;", code);
			Assert.DoesNotContain("private int k", code);
		}
	}
}
