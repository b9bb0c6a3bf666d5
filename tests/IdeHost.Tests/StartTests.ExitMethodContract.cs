using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's folders, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// 162's Exit Method contract (Refactor_CreateMethodContract) at the start of a method's body writes a guard that
		/// returns when a parameter of a reference type is null.
		/// </summary>
		[Fact]
		public void ExitMethodContract_WritesANullGuardThatReturns()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Contract.cs");
			File.WriteAllText(file, "class C\n{\n  void F(C c)\n  {\n    c.F(c);\n  }\n}");

			string output = Run(file, "SmartTagExecute", "5:5", "Exit Method");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    void F(C c)\n    {\n        if (c == null)\n            return;\n        c.F(c);\n    }\n}", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// In a method returning a value, Exit Method declares a result before the guard and returns it (it took every
		/// method but a void one for a constructor or the like, and wrote a bare return).
		/// </summary>
		[Fact]
		public void ExitMethodContract_ReturnsAResultFromAMethodReturningAValue()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Result.cs");
			File.WriteAllText(file, "class C\n{\n  int F(C c)\n  {\n    return c.F(c);\n  }\n}");

			string text = Run(file, "SmartTagExecute", "5:5", "Exit Method").Replace("\r\n", "\n");

			Assert.Contains("    int F(C c)\n    {\n        int result = ", text);
			Assert.Contains(";\n        if (c == null)\n            return result;\n        return c.F(c);\n    }", text);
		}

		/// <summary>The Exit Method contract is not offered where no parameter can be null (an int) nor in a unit test method.</summary>
		[Fact]
		public void ExitMethodContract_IsNotOfferedWithoutAReferenceParameterNorInATest()
		{
			Directory.CreateDirectory(_Home);
			foreach (string text in new[] { "class C\n{\n  void F(int i)\n  {\n    F(i);\n  }\n}", "class C\n{\n  [Test]\n  void F(C c)\n  {\n    F(c);\n  }\n}" })
			{
				string file = Path.Combine(_Home, "NoContract.cs");
				File.WriteAllText(file, text);
				Assert.Contains("Text of " + file + ":\n" + text, Run(file, "SmartTagExecute", text.Contains("[Test]") ? "6:5" : "5:5", "Exit Method").Replace("\r\n", "\n"));
			}
		}
	}
}
