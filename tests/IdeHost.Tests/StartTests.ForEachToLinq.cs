using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's ForEach to Linq (Refactor_All/Refactor_Linq), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// On a loop that looks for the first match, in a one-project solution, the declaration before it takes a query's
		/// first result (the generator wrote the query's nodes, of which it has none, for its clauses: "().FirstOrDefault()").
		/// </summary>
		[Fact]
		public void ForEachToLinq_WritesTheQueryOfAFirstMatchLoop()
		{
			string solution = WriteOneFileSolution("Find.cs", "class C\n{\n    string F(string[] names)\n    {\n        string found = null;\n        foreach (string name in names)\n        {\n            if (name.Length > 2)\n            {\n                found = name;\n                break;\n            }\n        }\n        return found;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Find.cs:6:9", "ForEach to Linq").Replace("\r\n", "\n");

			Assert.Contains("    {\n        string found = (from name in names where name.Length > 2 select name).FirstOrDefault();\n        return found;\n", output);
		}
	}
}
