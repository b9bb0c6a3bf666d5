using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Navigate's providers (011) on keys.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Navigate's Last Statement (from the member's name) and then Previous Statement twice, in one run of keys, step
		/// over the member's statements, which have no names, one by one, and Enter breaks the line at the caret. The
		/// Navigate action checked the provider in the smart tag context, which follows the caret only on the smart tag's
		/// idle pass: Previous, pressed before that pass after a caret move, started where the caret was before and did
		/// not step.
		/// </summary>
		[Fact]
		public void NavigateLastThenPreviousStatement_StepsOverStatementsThatHaveNoNames()
		{
			string text = PressInFile("class Order\n{\n    int Total(int qty)\n    {\n        int a = qty;\n        a = a + 1;\n        a = a * 2;\n        if (a > 3) a = 3;\n        if (a < 0) a = 0;\n        return a;\n    }\n}",
				"3:9", "Ctrl+Shift+L, Ctrl+Shift+P, Ctrl+Shift+P, Enter", new[] { "Navigate", "Last Statement", "76", "True" }, new[] { "Navigate", "Previous Statement", "80", "True" });

			Assert.Contains("        a = a * 2;\n        \n        if (a > 3) a = 3;\n        if (a < 0) a = 0;\n        return a;\n", text);
		}

		/// <summary>
		/// Navigate's Members (at a type's name) offers the type's members in a popup menu at the caret: Down picks the
		/// second and Enter jumps to its name, where the next Enter breaks the line. The menu was made but never opened,
		/// so the keys went to the editor.
		/// </summary>
		[Fact]
		public void NavigateMembers_PicksTheTargetInThePopupMenu()
		{
			string text = PressInFile("class Order\n{\n    int A() { return 1; }\n    int B() { return 2; }\n    int C() { return 3; }\n}",
				"1:7", "Ctrl+Shift+M, Down, Enter, Enter", new[] { "Navigate", "Members", "77", "True" });

			Assert.Contains("class Order\n{\n    int A() { return 1; }\n    int \n    B() { return 2; }\n    int C() { return 3; }\n}", text);
		}
	}
}
