using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The layout that Reorder Parameters leaves from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Reorder Parameters that only moves parameters formats no code: the method that holds the calls keeps its
		/// layout, and only their arguments change places.
		/// </summary>
		[Fact]
		public void ReorderParameters_KeepsTheLayoutOfTheCallingMethod()
		{
			string solution = WriteOneFileSolution("R.cs", "class C\n{\n  public int F(int a, int b)\n  {\n    return a - b;\n  }\n  int G()\n  {\n    return F(1, 2) * F(3, 4);\n  }\n}");
			WriteShortcuts(new[] { "SmartTagExecute", "Reorder Parameters", "81", "True" }, new[] { "Target Picker Move Right", "", "39", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/R.cs:3:15", "Ctrl+Shift+Q, Ctrl+Shift+Right, Enter").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "R.cs")));
			Assert.Contains("\n  int G()\n  {\n    return F(2, 1) * F(4, 3);\n  }\n", text);
		}
	}
}
