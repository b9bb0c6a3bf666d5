using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Simplify Expression (Refactor_Conditionals) and ForEach to Linq on a list's Add (Refactor_Linq), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// On the if, a negated comparison becomes the opposite comparison; on the return, an and with true becomes its
		/// other side (the truth-table simplifier takes a logical operation and a negation).
		/// </summary>
		[Fact]
		public void SimplifyExpression_InvertsANegatedComparison_AndDropsAnAndWithTrue()
		{
			string file = Path.Combine(_Home, "S.cs");
			Directory.CreateDirectory(_Home);
			File.WriteAllText(file, "class C\n{\n    bool F(int a, int b, bool c)\n    {\n        if (!(a == b))\n            return c && true;\n        return false;\n    }\n}\n");

			Assert.Contains("        if (a != b)\n            return c && true;\n", Run(file, "SmartTagExecute", "5:9", "Simplify Expression").Replace("\r\n", "\n"));
			Assert.Contains("        if (!(a == b))\n            return c;\n", Run(file, "SmartTagExecute", "6:13", "Simplify Expression").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// A loop that adds the matching items to a new list, referenced only there, becomes a query's list (the local
		/// reference search counted the declaration too, and the list was looked for among the call's child nodes).
		/// </summary>
		[Fact]
		public void ForEachToLinq_AssignsTheQuerysListToANewListFilledByAdd()
		{
			string solution = WriteOneFileSolution("L.cs", "using System.Collections.Generic;\nclass C\n{\n    void F(List<int> xs)\n    {\n        var r = new List<int>();\n        foreach (int x in xs)\n            if (x > 0)\n                r.Add(x);\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/L.cs:7:9", "ForEach to Linq").Replace("\r\n", "\n");

			Assert.Contains("using System.Linq;\nclass C\n{\n    void F(List<int> xs)\n    {\n        var r = new List<int>();\n        r = (from x in xs where x > 0 select x).ToList();\n    }\n}", output);
		}
	}
}
