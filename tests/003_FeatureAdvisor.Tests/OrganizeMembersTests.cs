using CR_CodeCleanup.Rules.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace FeatureAdvisorTests
{
	/// <summary>Organize Members (CR_CodeCleanup.Rules.OrganizeMembers) with its default groups.</summary>
	public class OrganizeMembersTests
	{
		static string Organize(string code)
		{
			OrganizeMembersRule rule = new OrganizeMembersRule();
			rule.Options.SetDefaultSettings();
			LanguageElement file = new CSharp30Parser().ParseString(code);
			return new CSharpCodeGen().GenerateCode(rule.Apply(file)).Replace("\r\n", "\n");
		}

		static void AssertInOrder(string code, params string[] parts)
		{
			int last = -1;
			foreach (string part in parts)
			{
				int index = code.IndexOf(part);
				Assert.True(index > last, "'" + part + "' out of order in:\n" + code);
				last = index;
			}
		}

		/// <summary>Fields, then constructors, properties and methods; within a group private before public.</summary>
		[Fact]
		public void OrganizeMembers_OrdersAClassByItsDefaultGroups()
		{
			string code = Organize("class C\n{\n  public void Run()\n  {\n  }\n  public int Size { get; set; }\n  int count;\n  public C()\n  {\n  }\n  private void Reset()\n  {\n  }\n  const int Max = 3;\n}");
			AssertInOrder(code, "const int Max", "int count;", "public C()", "public int Size", "void Reset()", "public void Run()");
		}
	}
}
