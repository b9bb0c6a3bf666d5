using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's extractions, formatting and encapsulation refactorings in Visual Basic and C++, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Introduce Parameter Object on a C++ method passes the new managed struct as a handle: the parameter is written
		/// FArgs ^fArgs (the handle built around its qualifier was written FArgs::), the body reaches its properties with
		/// -> (not ::), and the constructor assigns this->a (not this.a).
		/// </summary>
		[Fact]
		public void IntroduceParameterObject_InCpp_PassesAHandle()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "P.cpp");
			File.WriteAllText(file, "class C\n{\npublic:\n    int F(int a, int b)\n    {\n        return a + b;\n    }\n    int G()\n    {\n        return F(1, 2);\n    }\n};\n");
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"), true);

			string output = Run(file, "SmartTagExecute", "4:10", "Introduce Parameter Object").Replace("\r\n", "\n");

			Assert.Contains("\n    FArgs(int a, int b)\n    {\n        this->a = a;\n        this->b = b;\n    }\n", output);
			Assert.Contains("\n    int F(FArgs ^fArgs)\n    {\n        return fArgs->A + fArgs->B;\n    }\n    int G()\n    {\n        return F(gcnew FArgs(1, 2));\n    }\n};\n", output);
		}

		/// <summary>
		/// Expand Accessors on a C++ property puts each accessor's body on lines of its own with no empty line before its
		/// closing brace (the body's statement, a snippet ending its own line, was given another line break).
		/// </summary>
		[Fact]
		public void ExpandAccessors_InCpp_LeavesNoEmptyLineBeforeTheBrace()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "P.cpp");
			File.WriteAllText(file, "ref class C\n{\n    int _x;\npublic:\n    property int X\n    {\n        int get() { return _x; }\n        void set(int value) { _x = value; }\n    }\n};\n");

			string output = Run(file, "SmartTagExecute", "5:5", "Expand Accessors").Replace("\r\n", "\n");

			Assert.Contains("    {\n        int get()\n        {\n            return _x;\n        }\n        void set(int value)\n        {\n            _x = value;\n        }\n    }\n", output);
		}

		/// <summary>
		/// Extract Method in Visual Basic and in C++ writes the new method after its target with no empty line below it
		/// (the generated method ended with a line break, and the expansion added another before the text that follows).
		/// </summary>
		[Fact]
		public void ExtractMethod_InVisualBasicAndCpp_LeavesNoEmptyLineAfterTheMethod()
		{
			Directory.CreateDirectory(_Home);
			WriteOption(@"Editor\Refactoring", "Extract Method", "General", "InsertCode", "AfterTarget");
			string basic = Path.Combine(_Home, "E.vb");
			File.WriteAllText(basic, "Class C\n    Function F(ByVal a As Integer) As Integer\n        Dim b As Integer = a * 2\n        Return b + 1\n    End Function\nEnd Class\n");
			string cpp = Path.Combine(_Home, "E.cpp");
			File.WriteAllText(cpp, "class C\n{\npublic:\n    int F(int a)\n    {\n        int b = a * 2;\n        return b + 1;\n    }\n};\n");

			string output = Run(basic, "SmartTagExecute", "3:9-3:33", "Extract Method").Replace("\r\n", "\n");
			Assert.Contains("        Return b + 1\n    End Function\n    Private Shared Function GetB(ByVal a As Integer) As Integer\n        Dim b As Integer = a * 2\n        Return b\n    End Function\nEnd Class\n", output);

			output = Run(cpp, "SmartTagExecute", "6:9-6:23", "Extract Method").Replace("\r\n", "\n");
			Assert.Contains("        return b + 1;\n    }\n    static int GetB(int a)\n    {\n        int b = a * 2;\n        return b;\n    }\n};\n", output);
		}

		/// <summary>
		/// Encapsulate Property is offered with the caret on a C++ field's name and writes a property that reads and writes
		/// the field's property under a public: label, the field's private: label following it (the parser gave a plain
		/// identifier no name range, so the caret on the name was refused).
		/// </summary>
		[Fact]
		public void EncapsulateProperty_InCpp_IsOfferedOnTheFieldsName()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "E.cpp");
			File.WriteAllText(file, "ref class D\n{\npublic:\n    property int P\n    {\n        int get() { return 0; }\n        void set(int value) { }\n    }\n};\nref class C\n{\n    D d;\n};\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Encapsulate Property,P", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "12:7", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("ref class C\n{\npublic:\n    property int PD\n    {\n        int get()\n        {\n            return d.P;\n        }\n        void set(int value)\n        {\n            d.P = value;\n        }\n    }\nprivate:\n    D d;\n};\n", output);
		}

		/// <summary>
		/// Convert to Point in a Visual Basic project that references System.Drawing (named without a hint path, which the
		/// IDE stand-in did not resolve, so the provider was not offered) passes a Point, and imports System.Drawing on a
		/// line of its own (the Imports was written with no line break, joined to the class and the bodies lost their indent).
		/// </summary>
		[Fact]
		public void ConvertToPoint_InAVisualBasicProject_ImportsSystemDrawingOnItsOwnLine()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup><ItemGroup><Reference Include=\"System.Drawing\" /></ItemGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "P.vb"), "Class C\n    Function F(ByVal x As Integer, ByVal y As Integer) As Integer\n        Return x + y\n    End Function\n    Function G() As Integer\n        Return F(1, 2)\n    End Function\nEnd Class\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"), true);

			string output = Run(solution, "SmartTagExecute", "A/P.vb:2:14", "Convert to Point").Replace("\r\n", "\n");

			Assert.Contains(":\nImports System.Drawing\nClass C\n    Function F(ByVal point1 As Point) As Integer\n        Return point1.X + point1.Y\n    End Function\n" +
				"    Function G() As Integer\n        Return F(New Point(1, 2))\n    End Function\nEnd Class\n", output);
		}
	}
}
