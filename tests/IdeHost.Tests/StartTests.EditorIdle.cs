using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// With code issues on and their solution-wide analysis off, the open solution's active C# file is checked on the
		/// editor's idle (019's CheckFileOnIdle, on 029's EditorIdle, which a 063 timer's WM_TIMER raises): the Code Issues
		/// window lists its empty catch.
		/// </summary>
		[Fact]
		public void EditorIdle_ChecksTheActiveDocumentsCodeIssues()
		{
			string solution = WriteOneFileSolution("Cart.cs", "class Cart\n{\n  void Add()\n  {\n    try\n    {\n      Add();\n    }\n    catch\n    {\n    }\n  }\n}\n");
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			WriteOption("Editor\\Code Analysis", "Code Issues", "General", "Enabled", "True", "SolutionWide", "False");

			Run(solution, "DevExpress|Tool Windows|Code Issues", "A/Cart.cs:1:1");

			string rows = _Log.Replace("\r\n", "\n");
			Assert.Contains("Tool window Code Issues row:   " + Path.Combine(_Home, "A", "Cart.cs") + "\n", rows);
			Assert.Contains("Tool window Code Issues row:       Catch block is empty\n", rows);
		}
	}
}
