using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Compress to Ternary Expression (Refactor_Statements' CreateTernaryIf), offered from the start at an if whose
		/// branches assign one variable, puts one assignment of a conditional expression in place of the if and its else.
		/// </summary>
		[Fact]
		public void CompressToTernary_PutsAConditionalAssignmentInPlaceOfTheIf()
		{
			string solution = WriteOneFileSolution("T.cs", "class C\n{\n  int F(bool b)\n  {\n    int x;\n    if (b)\n      x = 1;\n    else\n      x = 2;\n    return x;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/T.cs:6:5", "Compress to Ternary Expression");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "T.cs") + ":\nclass C\n{\n  int F(bool b)\n  {\n    int x;\n        x = b ? 1 : 2;\n    return x;\n  }\n}", output.Replace("\r\n", "\n"));
		}
	}
}
