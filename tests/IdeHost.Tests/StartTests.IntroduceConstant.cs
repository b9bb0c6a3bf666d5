using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Introduce Constant (Refactor_IntroduceConstant), from the start on a string literal, declares the constant at its
		/// first use in a line of its own, in a lone file as in a one-project solution (095's ConstantsHelper refused every
		/// string; the declaration had no line end, so the return stood on its line).
		/// </summary>
		[Fact]
		public void IntroduceConstant_OnAString_DeclaresTheConstantOnALineOfItsOwn()
		{
			string text = "class C\n{\n    string Name()\n    {\n        return \"nobody\";\n    }\n}\n";
			string expected = "class C\n{\n    string Name()\n    {\n        const string STR_Nobody = \"nobody\";\n        return STR_Nobody;\n    }\n}\n";
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Name.cs");
			File.WriteAllText(file, text);

			Assert.Contains("Text of " + file + ":\n" + expected, Run(file, "SmartTagExecute", "5:18", "Introduce Constant").Replace("\r\n", "\n"));

			string solution = WriteOneFileSolution("Name.cs", text);
			string output = Run(solution, "SmartTagExecute", "A/Name.cs:5:16-5:24", "Introduce Constant").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Name.cs") + ":\n" + expected, output);
		}

		/// <summary>
		/// Introduce Constant (local) puts the class's constant above the method, in C# as in C++ (107's language extension did
		/// not say it supports constant declarations, so nothing was offered in C++).
		/// </summary>
		[Fact]
		public void IntroduceConstantLocal_DeclaresAClassConstant_InCSharpAndCpp()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Age.cs");
			File.WriteAllText(file, "class C\n{\n    int Age()\n    {\n        return 42;\n    }\n}\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    private const int INT_Constant = 42;\n    int Age()\n    {\n        return INT_Constant;\n",
				Run(file, "SmartTagExecute", "5:17", "Introduce Constant (local)").Replace("\r\n", "\n"));

			file = Path.Combine(_Home, "Age.cpp");
			File.WriteAllText(file, "class C\n{\npublic:\n    int Age()\n    {\n        return 42;\n    }\n};\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    static int const Constant = 42;\npublic:\n    int Age()\n    {\n        return Constant;\n",
				Run(file, "SmartTagExecute", "6:17", "Introduce Constant (local)").Replace("\r\n", "\n"));
		}
	}
}
