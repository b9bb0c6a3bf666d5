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
	}
}
