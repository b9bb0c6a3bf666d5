using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's C++ refactorings from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Writes a solution of one managed (CLR support) .vcxproj (App) holding the files named, each followed by its text.</summary>
		string WriteCppSolution(params string[] namesAndTexts)
		{
			Directory.CreateDirectory(Path.Combine(_Home, "App"));
			string items = string.Empty;
			for (int i = 0; i < namesAndTexts.Length; i += 2)
			{
				items += "<" + (namesAndTexts[i].EndsWith(".h") ? "ClInclude" : "ClCompile") + " Include=\"" + namesAndTexts[i] + "\" />";
				File.WriteAllText(Path.Combine(_Home, "App", namesAndTexts[i]), namesAndTexts[i + 1]);
			}
			File.WriteAllText(Path.Combine(_Home, "App", "App.vcxproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><CLRSupport>true</CLRSupport></PropertyGroup><ItemGroup>" + items + "</ItemGroup></Project>");
			string solution = Path.Combine(_Home, "Native.sln");
			File.WriteAllText(solution, "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"App\", \"App\\App.vcxproj\", \"{33333333-3333-3333-3333-333333333333}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// Extract Function, on a statement of a C++ function, writes a static function above it at the picker's target
		/// (Enter) and calls it (040's target picker read the region tree, which a C++ file has not, and did not start).
		/// </summary>
		[Fact]
		public void ExtractFunction_WritesTheFunctionAtThePickedTarget()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "G.cpp");
			File.WriteAllText(file, "int Zero()\n{\n    return 0;\n}\n\nint Twice(int a)\n{\n    int b = a * 2;\n    return b + 1;\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Extract Function", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "8:5-8:19", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("\n}\n\nstatic int GetB(int a)\n{\n    int b = a * 2;\n    return b;\n}\n", output);
			Assert.Contains("\nint Twice(int a)\n{\n    int b = GetB(a);\n    return b + 1;\n}\n", output);
		}

		/// <summary>
		/// Inline Macro, on a function-like macro's use in a file of a .vcxproj, puts the macro's expansion in its place
		/// (the core asked only the languages of documents once active which language a project is, so the project
		/// loaded as a plain project, not as 107's CppProjectElement whose compile units the expansion is read from).
		/// </summary>
		[Fact]
		public void InlineMacro_PutsTheExpansionInPlaceOfTheUse()
		{
			string solution = WriteCppSolution("M.cpp", "#define SQUARE(x) ((x) * (x))\nint Area(int a)\n{\n    return SQUARE(a);\n}\n");

			string output = Run(solution, "SmartTagExecute", "App/M.cpp:4:13", "Inline Macro").Replace("\r\n", "\n");

			Assert.Contains("\nint Area(int a)\n{\n    return ((a) * (a));\n}\n", output);
		}

		/// <summary>
		/// Move Method to Header, on the name of a method defined in a source file, puts the definition in place of its
		/// declaration in the header's class and deletes it from the source file (the IDE stand-in's project item did not
		/// open in a view).
		/// </summary>
		[Fact]
		public void MoveMethodToHeader_PutsTheDefinitionInTheClass()
		{
			string solution = WriteCppSolution("Counter.cpp", "#include \"Counter.h\"\n\nint Counter::Next()\n{\n    return _value + 1;\n}\n",
				"Counter.h", "class Counter\n{\npublic:\n    int Next();\nprivate:\n    int _value;\n};\n");

			string output = Run(solution, "SmartTagExecute", "App/Counter.cpp:3:15", "Move Method to Header").Replace("\r\n", "\n");

			string header = "Text of " + Path.Combine(_Home, "App", "Counter.h") + ":\n";
			Assert.Contains(header + "class Counter\n{\npublic:\n    int Next()\n    {\n        return _value + 1;\n    }\nprivate:\n    int _value;\n};\n", output);
			Assert.DoesNotContain("Counter::Next", output);
		}

		/// <summary>Move Method to Header on the second of two overloads of one parameter count replaces that overload's declaration.</summary>
		[Fact]
		public void MoveMethodToHeader_ReplacesTheDeclarationOfTheOverloadMoved()
		{
			string solution = WriteCppSolution("Counter.cpp", "#include \"Counter.h\"\n\nint Counter::Add(int a)\n{\n    return 1;\n}\n\nint Counter::Add(double a)\n{\n    return 2;\n}\n",
				"Counter.h", "class Counter\n{\npublic:\n    int Add(int a);\n    int Add(double a);\n};\n");

			string output = Run(solution, "SmartTagExecute", "App/Counter.cpp:8:15", "Move Method to Header").Replace("\r\n", "\n");

			Assert.Contains("class Counter\n{\npublic:\n    int Add(int a);\n    int Add(double a)\n    {\n        return 2;\n    }\n};\n", output);
		}
	}
}
