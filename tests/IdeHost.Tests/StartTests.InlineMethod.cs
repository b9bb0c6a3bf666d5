using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Inline Method (Refactor_InlineMethod), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Inline Method on a call puts the method's returned expression, with the argument for the parameter, in place of the call.</summary>
		[Fact]
		public void InlineMethod_PutsTheReturnedExpressionInPlaceOfTheCall()
		{
			string text = "class C\n{\n  int Twice(int x)\n  {\n    return x * 2;\n  }\n  void F()\n  {\n    int y = Twice(3);\n  }\n}";
			string solution = WriteOneFileSolution("M.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/M.cs:9:13", "Inline Method");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "M.cs") + ":\n" + text.Replace("    int y = Twice(3);", "        int y = 3 * 2;"), output.Replace("\r\n", "\n"));
		}

		/// <summary>Inline Method on a call that leaves out an optional argument puts the parameter's default value in its place.</summary>
		[Fact]
		public void InlineMethod_PutsTheDefaultValueOfAnOmittedArgument()
		{
			string text = "class C\n{\n  int Add(int x, int z = 2)\n  {\n    return x + z;\n  }\n  void F()\n  {\n    int y = Add(3);\n  }\n}";
			string solution = WriteOneFileSolution("D.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/D.cs:9:13", "Inline Method");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "D.cs") + ":\n" + text.Replace("    int y = Add(3);", "        int y = 3 + 2;"), output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// A body of several statements goes before the statement that held the call, each on its own line, the parameter
		/// replaced by the argument (the generator ends the last statement without a line break, which the plug-in took for
		/// one, so the statement followed on the same line).
		/// </summary>
		[Fact]
		public void InlineMethod_PutsABodyOfSeveralStatementsOnLinesOfTheirOwn()
		{
			string text = "class C\n{\n  int Inc(int x)\n  {\n    int z = x + 1;\n    return z;\n  }\n  void F()\n  {\n    int y = Inc(3);\n  }\n}";
			string solution = WriteOneFileSolution("B.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/B.cs:10:13", "Inline Method");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "B.cs") + ":\n" + text.Replace("    int y = Inc(3);", "        int z = 3 + 1;\n        int y = z;"), output.Replace("\r\n", "\n"));
		}

		/// <summary>Inline Method is not offered on a call of a virtual method (an override may run instead), of one whose body only throws (not implemented), nor where the body assigns a parameter whose argument is a literal.</summary>
		[Fact]
		public void InlineMethod_IsNotOfferedOnAVirtualNorANotImplementedMethod()
		{
			foreach (string text in new[] {
				"class C\n{\n  protected virtual int Twice(int x)\n  {\n    return x * 2;\n  }\n  void F()\n  {\n    int y = Twice(3);\n  }\n}",
				"class C\n{\n  int Twice(int x)\n  {\n    throw new System.NotImplementedException();\n  }\n  void F()\n  {\n    int y = Twice(3);\n  }\n}",
				"class C\n{\n  int Twice(int x)\n  {\n    x = x * 2; return x;\n  }\n  void F()\n  {\n    int y = Twice(3);\n  }\n}" })
			{
				string solution = WriteOneFileSolution("N.cs", text);

				string output = Run(solution, "SmartTagExecute", "A/N.cs:9:13", "Inline Method");

				Assert.Contains("Text of " + Path.Combine(_Home, "A", "N.cs") + ":\n" + text, output.Replace("\r\n", "\n"));
			}
		}
	}
}
