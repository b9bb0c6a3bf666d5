using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Boolean to Enum on a method's return type (Refactor_BooleanToEnum), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Boolean to Enum on a private method's bool return type rewrites each caller's comparison of the call with a
		/// literal to a comparison, by the caller's own operator, with the literal's member.
		/// </summary>
		[Fact]
		public void BooleanToEnum_OnAReturnType_KeepsTheOperatorOfACallersComparison()
		{
			string solution = WriteOneFileSolution("B.cs", "class C\n{\n  private bool F()\n  {\n    return true;\n  }\n  int G()\n  {\n    if (F() != true)\n      return 1;\n    if (F() == false)\n      return 2;\n    return 3;\n  }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/B.cs:3:11", "Boolean to Enum").Replace("\r\n", "\n");

			Assert.Contains("    private FResult F()\n", output);
			Assert.Contains("        if (F() != FResult.Success)\n      return 1;\n        if (F() == FResult.Failure)\n      return 2;\n", output);
		}
	}
}
