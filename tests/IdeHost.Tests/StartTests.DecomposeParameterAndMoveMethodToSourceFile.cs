using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Decompose Parameter and Move Method to Source File from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Decompose Parameter, on a parameter whose fields the method reads, passes those fields instead: the method takes
		/// them as parameters and reads those, and its call passes the argument's fields (044's snapshot finds a parsed
		/// parameter, so its references are found; the builder's parameter with no method is code of its own).
		/// </summary>
		[Fact]
		public void DecomposeParameter_PassesTheFieldsTheMethodReads()
		{
			string solution = WriteOneFileSolution("D.cs", "class P\n{\n  public int X;\n  public int Y;\n}\nclass C\n{\n  int F(P p)\n  {\n    return p.X + p.Y;\n  }\n  int G()\n  {\n    P q = new P();\n    return F(q);\n  }\n}\n");

			string output = TrimLines(Run(solution, "SmartTagExecute", "A/D.cs:8:11", "Decompose Parameter"));

			// The new parameters' type is the field's, written with C#'s keyword.
			Assert.Contains("\nint F(int x, int y)\n{\nreturn x + y;\n}\n", output);
			Assert.Contains("\nP q = new P();\nreturn F(q.X, q.Y);\n", output);
		}

		/// <summary>
		/// Move Method to Source File, on the name of a method defined in a C++ class of a header (a .vcxproj that also
		/// holds its source file), leaves only the method's declaration in the header.
		/// </summary>
		[Fact]
		public void MoveMethodToSourceFile_LeavesTheDeclarationInTheHeader()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "App"));
			File.WriteAllText(Path.Combine(_Home, "App", "App.vcxproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><ClCompile Include=\"Counter.cpp\" /><ClInclude Include=\"Counter.h\" /></ItemGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "App", "Counter.h"), "class Counter\n{\npublic:\n    int Next()\n    {\n        return _value + 1;\n    }\nprivate:\n    int _value;\n};\n");
			File.WriteAllText(Path.Combine(_Home, "App", "Counter.cpp"), "#include \"Counter.h\"\n");
			string solution = Path.Combine(_Home, "Native.sln");
			File.WriteAllText(solution, "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"App\", \"App\\App.vcxproj\", \"{33333333-3333-3333-3333-333333333333}\"\nEndProject\n");

			string untrimmed = Run(solution, "SmartTagExecute", "App/Counter.h:4:10", "Move Method to Source File").Replace("\r\n", "\n");
			string output = TrimLines(untrimmed);

			// The header's text, then the source file's, changed in its buffer with no view.
			string source = "Text of " + Path.Combine(_Home, "App", "Counter.cpp") + ":\n";
			string headerTitle = "Text of " + Path.Combine(_Home, "App", "Counter.h") + ":\n";
			string header = output.Substring(output.IndexOf(headerTitle));
			Assert.Contains(source, header);
			// The declaration indented as the class's other members, by the IDE's C++ language service.
			Assert.Contains("\nclass Counter\n{\npublic:\n    int Next();\nprivate:\n    int _value;\n", untrimmed.Substring(untrimmed.IndexOf(headerTitle)));
			Assert.DoesNotContain("return _value + 1;", header.Substring(0, header.IndexOf(source)));
			// The definition follows the file's #include, its body with no empty line before its brace.
			string sourceText = header.Substring(header.IndexOf(source) + source.Length);
			Assert.StartsWith("#include \"Counter.h\"\n\nint Counter::Next()\n{\nreturn _value + 1;\n}\n", sourceText);
		}

		/// <summary>Move Method to Source File on a constructor with an empty body defines it with no return statement.</summary>
		[Fact]
		public void MoveMethodToSourceFile_DefinesAnEmptyConstructorWithoutAReturn()
		{
			string solution = WriteCppSolution("Counter.h", "class Counter\n{\npublic:\n    Counter()\n    {\n    }\n};\n", "Counter.cpp", "#include \"Counter.h\"\n");

			string output = TrimLines(Run(solution, "SmartTagExecute", "App/Counter.h:4:6", "Move Method to Source File").Replace("\r\n", "\n"));

			Assert.Contains("#include \"Counter.h\"\n\nCounter::Counter()\n{\n}\n", output);
		}
	}
}
