using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Faults in 162's jobs from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Reorder Parameters from the keys rewrites the call with the declaration: the cascade injects a copy of the old
		/// declaration into the open file's parsed tree (029 RefactoringServices.InjectFakeElement looked for it in the
		/// project's disk-file proxy, which has no nodes), the project's symbols are built from that tree, and the search
		/// finds the calls that name the copy. With two calls the changes are applied at once, as the user's confirmation
		/// setting says (029's ConfirmChangesMode.Both, the refactoring's mode, had a value of its own, which 129's engine
		/// took for a prompt: the calls waited for a confirmation that the user never saw).
		/// </summary>
		[Fact]
		public void ReorderParameters_ReordersTheCallsArguments()
		{
			string solution = WriteOneFileSolution("R.cs", "class C\n{\n  public int F(int a, int b)\n  {\n    return a - b;\n  }\n  int G()\n  {\n    return F(1, 2) * F(3, 4);\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Reorder Parameters", "81", "True" }, new[] { "Target Picker Move Right", "", "39", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/R.cs:3:15", "Ctrl+Shift+Q, Ctrl+Shift+Right, Enter").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "R.cs")));
			Assert.Contains("public int F(int b, int a)\n", text);
			Assert.Contains("return F(2, 1) * F(4, 3);", text);
		}
	}
}
