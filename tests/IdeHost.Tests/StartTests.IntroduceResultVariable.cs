using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Introduce Result Variable (Refactor_InlineResult), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Runs Introduce Result Variable at the caret; gives the file's text.</summary>
		string IntroduceResultVariable(string text, string caret)
		{
			string solution = WriteOneFileSolution("R.cs", text);
			string output = Run(solution, "SmartTagExecute", "A/R.cs:" + caret, "Introduce Result Variable").Replace("\r\n", "\n");
			return output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\n"));
		}

		/// <summary>
		/// On an early return's keyword, each return but the last assigns the result variable, which the last one's
		/// literal initializes and which one return gives back (the member formatted after the code style).
		/// </summary>
		[Fact]
		public void IntroduceResultVariable_AssignsEachReturnsValue()
		{
			string output = IntroduceResultVariable("class C\n{\n  int F(bool a)\n  {\n    if (a)\n      return 1;\n    return 2;\n  }\n}", "6:7");

			Assert.StartsWith("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\nclass C\n{\n    int F(bool a)\n    {\n        int result = 2;\n        if (a)\n            result = 1;\n        return result;\n    }\n}", output);
		}

		/// <summary>
		/// Not offered on a member of one return, with the caret on the returned expression rather than the keyword, nor
		/// where the last return already gives back a local.
		/// </summary>
		[Fact]
		public void IntroduceResultVariable_IsOfferedOnlyOnTheKeywordOfSeveralReturns()
		{
			foreach (string[] unchanged in new[] {
				new[] { "class C\n{\n  int F(bool a)\n  {\n    return 2;\n  }\n}", "5:5" },
				new[] { "class C\n{\n  int F(bool a)\n  {\n    if (a)\n      return 1;\n    return 2;\n  }\n}", "6:14" },
				new[] { "class C\n{\n  int F(bool a)\n  {\n    int r = 2;\n    if (a)\n      return 1;\n    return r;\n  }\n}", "7:7" } })
				Assert.StartsWith("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\n" + unchanged[0], IntroduceResultVariable(unchanged[0], unchanged[1]));
		}
	}
}
