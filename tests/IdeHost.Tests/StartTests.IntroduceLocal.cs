using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Introduce Local (replace all) (Refactor_Extractions) in a one-project solution declares the local of the
		/// expression's type and puts it in place of each of its uses (115's link adornment asked for the adornment engine's
		/// binding manager, which a view without the editor's engine has not, so the uses after the first were left).
		/// </summary>
		[Fact]
		public void IntroduceLocalReplaceAll_ReplacesEachUseOfTheExpression()
		{
			string solution = WriteOneFileSolution("Local.cs", "class C\n{\n    int F(int a)\n    {\n        int b = (a + 1) * 2;\n        return b + (a + 1);\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Local.cs:5:18-5:23", "Introduce Local (replace all)").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Local.cs") + ":\nclass C\n{\n    int F(int a)\n    {\n        int newVariable = a + 1;\n        int b = newVariable * 2;\n        return b + newVariable;\n    }\n}\n", output);
		}

		/// <summary>
		/// 162's Introduce Local (Refactor_Extractions) on a call that returns a nullable value declares the local nullable:
		/// 044 builds the full-model reference of a lite type marked nullable as a nullable type.
		/// </summary>
		[Fact]
		public void IntroduceLocal_DeclaresANullableCallResultNullable()
		{
			string solution = WriteOneFileSolution("N.cs", "class C\n{\n    int? GetN() { return null; }\n    int F()\n    {\n        int y = GetN() ?? 2;\n        return y;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/N.cs:6:17-6:23", "Introduce Local").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "N.cs") + ":\nclass C\n{\n    int? GetN() { return null; }\n    int F()\n    {\n        int? getN = GetN();\n        int y = getN ?? 2;\n        return y;\n    }\n}\n", output);
		}
	}
}
