using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings of Refactor_MakeExtensionMethod to Refactor_WithStatement from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Make Extension in Visual Basic moves the function into a new module with its Extension attribute, imports
		/// System.Runtime.CompilerServices on a line of its own, and the call becomes a call on the argument.
		/// </summary>
		[Fact]
		public void MakeExtension_InVisualBasic_ImportsTheAttributesNamespaceOnALineOfItsOwn()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "E.vb"), "Public Class Point\n    Public X As Integer\nEnd Class\nPublic Module Geometry\n    Public Function Twice(p As Point) As Integer\n        Return p.X * 2\n    End Function\n    Function Use(q As Point) As Integer\n        Return Twice(q)\n    End Function\nEnd Module\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Make Extension", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/E.vb:5:21", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains(":\nImports System.Runtime.CompilerServices\nPublic Class Point\n", output);
			Assert.Contains("\nPublic Module Extensions\n    <Extension>\n    Public Function Twice(ByVal p As Point) As Integer\n        Return p.X * 2\n    End Function\nEnd Module\nPublic Module Geometry\n    Function Use(q As Point) As Integer\n        Return q.Twice()\n", output);
		}

		/// <summary>Convert to Math Operation is not offered on an if with no else whose statement adds to the value (x += a is no maximum).</summary>
		[Fact]
		public void ConvertToMathOperation_IsNotOfferedOnACompoundAssignmentWithoutElse()
		{
			string text = "class C\n{\n    int F(int a, int x)\n    {\n        if (a > x)\n            x += a;\n        return x;\n    }\n}\n";
			string solution = WriteOneFileSolution("Add.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/Add.cs:5:9", "Convert to Math Operation").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Add.cs") + ":\n" + text, output);
		}
	}
}
