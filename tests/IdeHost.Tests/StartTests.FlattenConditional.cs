using Xunit;

namespace IdeHost.Tests
{
	/// <summary>095's Flatten Conditional (RemoveRedundantElseRefactoring), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Flatten Conditional on an if that returns, whose else block holds statements, leaves no blank line where the
		/// else and its braces were: the lines it marks to delete stay on their lines while the edit is laid out (the
		/// language service's format makes each line of a change over lines on its own).
		/// </summary>
		[Fact]
		public void FlattenConditional_LeavesNoBlankLineForTheElse()
		{
			string solution = WriteOneFileSolution("F.cs", "class C\n{\n    int F(bool a)\n    {\n        if (a)\n        {\n            return 1;\n        }\n        else\n        {\n            int b = 2;\n            return b;\n        }\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/F.cs:5:9", "Flatten Conditional").Replace("\r\n", "\n");

			Assert.Contains("            return 1;\n        }\n        int b = 2;\n        return b;\n    }\n}", output);
		}
	}
}
