using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>Use StringBuilder on a string local that starts with a non-empty literal: the builder starts with that text.</summary>
		[Fact]
		public void UseStringBuilder_StartsTheBuilderWithTheLocalsInitialText()
		{
			string text = "class C\n{\n  string F(string[] items)\n  {\n    string s = \"x\";\n    foreach (string item in items)\n      s += item;\n    return s;\n  }\n}\n";

			string result = TrimLines(TextAfterRefactoringInSolution("I.cs", text, "5:1-8:14", "Use StringBuilder"));

			Assert.Contains("\nSystem.Text.StringBuilder sb = new System.Text.StringBuilder(\"x\");\n", result);
		}
	}
}
