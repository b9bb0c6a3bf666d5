using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's alias refactorings (Refactor_OptimizeUsings) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Replace with Alias writes what the alias names in place of one use; Inline Alias, on the alias, in place of each
		/// use, and removes it (082 gave the using directive none of the expressions they read, so neither was offered).
		/// </summary>
		[Fact]
		public void InlineAliasAndReplaceWithAlias_WriteWhatTheAliasNames()
		{
			string solution = WriteOneFileSolution("L.cs", "using L = System.Collections.ArrayList;\nclass C\n{\n    L a = new L();\n}\n");
			string title = "Text of " + Path.Combine(_Home, "A", "L.cs") + ":\n";

			Assert.Contains(title + "using L = System.Collections.ArrayList;\nclass C\n{\n    System.Collections.ArrayList a = new L();\n}\n", Run(solution, "SmartTagExecute", "A/L.cs:4:5", "Replace with Alias").Replace("\r\n", "\n"));
			Assert.Contains(title + "class C\n{\n    System.Collections.ArrayList a = new System.Collections.ArrayList();\n}\n", Run(solution, "SmartTagExecute", "A/L.cs:1:7", "Inline Alias").Replace("\r\n", "\n"));
		}
	}
}
