using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Navigate's statement providers (011) on keys.</summary>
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
	}
}
