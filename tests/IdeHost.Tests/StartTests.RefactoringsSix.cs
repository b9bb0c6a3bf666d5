using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings on C++ and Visual Basic code from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Rename File to Match Type on a C++ header's class renames the header and rewrites its #include in each source
		/// file of the project, also in one no view has open (such a file's model holds only its symbols, not its
		/// directives).
		/// </summary>
		[Fact]
		public void RenameFileToMatchType_RewritesTheHeadersIncludes()
		{
			string solution = WriteCppSolution("Gadget.h", "class Widget\n{\npublic:\n    int Size;\n};\n", "Gadget.cpp", "#include \"Gadget.h\"\nint Area(Widget w)\n{\n    return w.Size;\n}\n",
				"Use.cpp", "#include \"Gadget.h\"\nint Twice(Widget w)\n{\n    return w.Size * 2;\n}\n");

			string output = Run(solution, "SmartTagExecute", "App/Gadget.h:1:8", "Rename File to Match Type").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "App", "Widget.cpp") + ":\n#include \"Widget.h\"\nint Area(", output);
			Assert.Contains("Text of " + Path.Combine(_Home, "App", "Use.cpp") + ":\n#include \"Widget.h\"\nint Twice(", output);
		}

		/// <summary>
		/// Reverse Conditional and Combine Conditionals on a C++ if whose bodies have no braces write each body one level in
		/// from its if or else (the IDE's C++ format indented a line by the depth of braces only).
		/// </summary>
		[Fact]
		public void ConditionalsInCpp_IndentABodyWithoutBraces()
		{
			Directory.CreateDirectory(_Home);
			string reverse = Path.Combine(_Home, "Reverse.cpp"), combine = Path.Combine(_Home, "Combine.cpp");
			File.WriteAllText(reverse, "int f(int a)\n{\n    if (a > 0)\n        return 1;\n    else\n        return 2;\n}\n");
			File.WriteAllText(combine, "int f(bool a, bool b)\n{\n    if (a)\n    {\n        if (b)\n            return 1;\n    }\n    return 2;\n}\n");

			Assert.Contains("{\n    if (a <= 0)\n        return 2;\n    else\n        return 1;\n}\n", Run(reverse, "SmartTagExecute", "3:5", "Reverse Conditional").Replace("\r\n", "\n"));
			Assert.Contains("{\n    if (a && b)\n        return 1;\n    return 2;\n}\n", Run(combine, "SmartTagExecute", "3:5", "Combine Conditionals").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// The C++ language answers the core for a block's start and an interface to implement: Create Case Blocks from Enum
		/// on a parameter writes the switch at the function body's start (it went into the parameter list), Extract
		/// Interface makes the class derive from the interface it writes (the class was left as it was).
		/// </summary>
		[Fact]
		public void CppLanguage_GivesTheBlockStartAndImplementsTheInterface()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Case.cpp"), shape = Path.Combine(_Home, "Shape.cpp");
			File.WriteAllText(file, "enum Color { Red, Green };\nint F(Color c)\n{\n    return 0;\n}\n");
			File.WriteAllText(shape, "class Shape\n{\npublic:\n    int Area()\n    {\n        return 1;\n    }\n};\n");

			string output = TrimLines(Run(file, "SmartTagExecute", "2:13", "Create Case Blocks from Enum"));

			Assert.Contains("\nint F(Color c)\n{\nswitch (c)\n{\ncase Color::Red:\n\nbreak;\ncase Color::Green:\n\nbreak;\n}\nreturn 0;\n}\n", output);
			Assert.Contains(":\n__interface IShape\n{\n    int Area();\n};\nclass Shape : public IShape\n{\n", Run(shape, "SmartTagExecute", "1:8", "Extract Interface").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Boolean to Enum on a C++ method's bool parameter declares the enum above the class that uses it (it went below,
		/// where C++ doesn't know it yet) and passes its member in the call.
		/// </summary>
		[Fact]
		public void BooleanToEnum_InCpp_DeclaresTheEnumAboveTheClass()
		{
			string solution = WriteCppSolution("B.cpp", "class C\n{\npublic:\n    int F(bool fast)\n    {\n        if (fast)\n            return 1;\n        return 2;\n    }\n    int G()\n    {\n        return F(true);\n    }\n};\n");

			string output = TrimLines(Run(solution, "SmartTagExecute", "App/B.cpp:4:12", "Boolean to Enum"));

			Assert.Contains(":\nenum FParam\n{\nSuccess,\nFailure\n};\nclass C\n{\npublic:\nint F(FParam fast)\n", output);
			Assert.Contains("\nreturn F(FParam::Success);\n}\n};\n", output);
		}
	}
}
