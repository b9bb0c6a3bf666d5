using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings of conditionals (Refactor_CombineConditionals), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Consolidate Conditional Blocks on an if whose branches run the same loop puts the if in the loop; the else
		/// branch's statement keeps its terminator (the element builder's statement of code whose terminator was cut
		/// off was written without one).
		/// </summary>
		[Fact]
		public void ConsolidateConditionalBlocks_KeepsTheElseStatementsTerminator()
		{
			string solution = WriteOneFileSolution("Loops.cs", "class C\n{\n    int F(bool a, int n)\n    {\n        int s = 0;\n        if (a)\n        {\n            for (int i = 0; i < n; i++)\n                s += i;\n        }\n        else\n        {\n            for (int i = 0; i < n; i++)\n                s -= i;\n        }\n        return s;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Loops.cs:6:9", "Consolidate Conditional Blocks").Replace("\r\n", "\n");

			Assert.Contains("        for (int i = 0; i < n; i++)\n        {\n            if (a)\n                s += i;\n            else\n                s -= i;\n        }\n        return s;\n", output);
		}
	}
}
