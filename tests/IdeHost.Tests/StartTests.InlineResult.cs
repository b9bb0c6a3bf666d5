using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Inline Result (Refactor_InlineResult), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Inline Result on the return of a local that both branches of an if assign: each assignment becomes a return of
		/// its value, and the declaration and the last return go (the member formatted after the code style).
		/// </summary>
		[Fact]
		public void InlineResult_ReturnsWhereTheResultIsAssigned()
		{
			string text = "class C\n{\n  int F(bool a)\n  {\n    int r;\n    if (a)\n      r = 1;\n    else\n      r = 2;\n    return r;\n  }\n}";
			string solution = WriteOneFileSolution("R.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/R.cs:10:5", "Inline Result");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\nclass C\n{\n    int F(bool a)\n    {\n        if (a)\n            return 1;\n        else\n            return 2;\n    }\n}", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Offered on the declaration's name too, where an initializer alone gives the value: it goes into the return.
		/// Not offered where the value would change: assigned on some paths only, an assignment followed by other
		/// statements in its branch, a variable the initializer reads assigned before the return, an assignment in a loop
		/// without a break.
		/// </summary>
		[Fact]
		public void InlineResult_IsOfferedOnlyWhereEachAssignmentEndsItsPath()
		{
			string text = "class C\n{\n  int H() { return 1; }\n  int G()\n  {\n    int s = H();\n    return s;\n  }\n}";
			string solution = WriteOneFileSolution("G.cs", text);
			string output = Run(solution, "SmartTagExecute", "A/G.cs:6:9", "Inline Result");
			Assert.Contains("Text of " + Path.Combine(_Home, "A", "G.cs") + ":\nclass C\n{\n  int H() { return 1; }\n    int G()\n    {\n        return H();\n    }\n}", output.Replace("\r\n", "\n"));

			foreach (string[] unchanged in new[] {
				new[] { "class C\n{\n  int F(bool a)\n  {\n    int r = 0;\n    if (a)\n      r = 1;\n    return r;\n  }\n}", "8:5" },
				new[] { "class C\n{\n  void Log() { }\n  int F(bool a)\n  {\n    int r;\n    if (a)\n    {\n      r = 1;\n      Log();\n    }\n    else\n      r = 2;\n    return r;\n  }\n}", "14:5" },
				new[] { "class C\n{\n  int F(int x)\n  {\n    int r = x;\n    x = 2;\n    return r;\n  }\n}", "7:5" },
				new[] { "class C\n{\n  int F(int[] xs)\n  {\n    int r = 0;\n    foreach (int i in xs)\n      r = i;\n    return r;\n  }\n}", "8:5" } })
			{
				solution = WriteOneFileSolution("N.cs", unchanged[0]);
				output = Run(solution, "SmartTagExecute", "A/N.cs:" + unchanged[1], "Inline Result");
				Assert.Contains("Text of " + Path.Combine(_Home, "A", "N.cs") + ":\n" + unchanged[0], output.Replace("\r\n", "\n"));
			}
		}
	}
}
