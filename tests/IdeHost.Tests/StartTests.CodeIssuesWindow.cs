using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 019's Code Issues window, picked from the start with code issues and their solution-wide analysis on (the user's
		/// options), lists what the engine's worker found in the open solution's C# file, under its project and file: the
		/// empty catch, the unused local, and the method that can be static (a content provider's availability, through
		/// 044's ParserServices.ContentService). The stand-in lists the window's rows (ToolWindows.Rows.cs).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsTheIssuesOfTheSolutionsFile()
		{
			string solution = WriteOneFileSolution("Cart.cs", "class Cart\n{\n  void Add()\n  {\n    int unused = 1;\n    try\n    {\n      Add();\n    }\n    catch\n    {\n    }\n  }\n}\n");
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			WriteOption("Editor\\Code Analysis", "Code Issues", "General", "Enabled", "True", "SolutionWide", "True");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			string rows = _Log.Replace("\r\n", "\n");
			Assert.Contains("Tool window Code Issues row: A\nTool window Code Issues row:   " + Path.Combine(_Home, "A", "Cart.cs") + "\n", rows);
			foreach (string issue in new[] { "Catch block is empty", "Unused variable", "Member can be static" })
				Assert.Contains("Tool window Code Issues row:       " + issue + "\n", rows);
		}
	}
}
