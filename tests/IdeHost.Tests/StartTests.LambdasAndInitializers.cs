using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Split Conditional (Refactor_ExtraConditionals) on an if joined by an OR whose body and else both return, in C#
		/// and Visual Basic: the else's code follows the last if, reached where every term failed (the else was copied after
		/// each if, so a false first term returned the else's value without trying the second).
		/// </summary>
		[Fact]
		public void SplitConditional_OnAnOrWithAnElse_RunsTheElseAfterTheLastIf()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Or.cs");
			File.WriteAllText(file, "class C\n{\n    int F(bool a, bool b)\n    {\n        if (a || b)\n            return 1;\n        else\n            return 2;\n    }\n}\n");
			string vb = Path.Combine(_Home, "Or.vb");
			File.WriteAllText(vb, "Class C\n    Function F(ByVal a As Boolean, ByVal b As Boolean) As Integer\n        If a OrElse b Then\n            Return 1\n        Else\n            Return 2\n        End If\n    End Function\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "5:9", "Split Conditional").Replace("\r\n", "\n");

			Assert.Contains("    {\n        if (a)\n            return 1;\n", output);
			Assert.Contains("        if (b)\n            return 1;\n        return 2;\n    }\n", output);

			output = Run(vb, "SmartTagExecute", "3:9", "Split Conditional").Replace("\r\n", "\n");

			Assert.Contains("        If a Then\n            Return 1\n        End If\n", output);
			Assert.Contains("        If b Then\n            Return 1\n        End If\n        Return 2\n    End Function\n", output);
		}

		/// <summary>
		/// 162's Inline Result (Refactor_InlineResult) on the return of a local declared after another statement, in C# and
		/// Visual Basic: the initializer goes into the return and the declaration goes (a statement that doesn't name the
		/// local counted as a use of it, so the declaration stayed and its initializer ran twice).
		/// </summary>
		[Fact]
		public void InlineResult_AfterAnotherStatement_DeletesTheDeclaration()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "R.cs");
			File.WriteAllText(file, "class C\n{\n    int H(int n)\n    {\n        System.Console.WriteLine(n);\n        int total = n * 2;\n        return total;\n    }\n}\n");
			string vb = Path.Combine(_Home, "R.vb");
			File.WriteAllText(vb, "Class C\n    Function H(ByVal n As Integer) As Integer\n        System.Console.WriteLine(n)\n        Dim total As Integer = n * 2\n        Return total\n    End Function\nEnd Class\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    int H(int n)\n    {\n        System.Console.WriteLine(n);\n        return n * 2;\n    }\n}\n",
				Run(file, "SmartTagExecute", "7:16", "Inline Result").Replace("\r\n", "\n"));
			Assert.Contains("Text of " + vb + ":\nClass C\n    Function H(ByVal n As Integer) As Integer\n        System.Console.WriteLine(n)\n        Return n * 2\n    End Function\nEnd Class\n",
				Run(vb, "SmartTagExecute", "5:16", "Inline Result").Replace("\r\n", "\n"));
		}
	}
}
