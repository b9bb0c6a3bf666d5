using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Merge Styles, and 003's and 162's declarations in Visual Basic, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Merge Styles is offered on selected rules whose selectors are a tag with a class (div.a), in a page's style block
		/// and in a style sheet, and writes their properties as one new class rule above them: the CSS parser gave such a
		/// selector as an element selector with a class child, which the rule's tag-and-class filter never takes.
		/// </summary>
		[Fact]
		public void MergeStyles_OnTagAndClassRules_WritesOneClassRuleAboveThem()
		{
			string page = RunOnFile("M.html", "<html>\n<head>\n<style>\ndiv.a { color: red; }\ndiv.a { margin: 0; }\n</style>\n</head>\n</html>\n",
				"SmartTagExecute", "4:1-5:21", "Merge Styles");
			string sheet = RunOnFile("M.css", "div.a {\n    color: red;\n}\np.b {\n    margin: 0;\n}\n", "SmartTagExecute", "1:1-6:2", "Merge Styles");

			Assert.StartsWith("<html>\n<head>\n<style>\n    .newClass {\n        color: red;\n        margin: 0;\n    }\ndiv.a { color: red; }\ndiv.a { margin: 0; }\n</style>\n", page);
			Assert.StartsWith(".newClass {\n    color: red;\n    margin: 0;\n}\ndiv.a {\n    color: red;\n}\np.b {\n", sheet);
		}

		/// <summary>
		/// A Visual Basic file without an Option Explicit statement takes its project's option, or the language's default
		/// (On), so Declare Local and Declare Field declare an undeclared name there: such a file counted as Option Explicit
		/// Off, where the name is an implicit local, in a lone file and in a one-project solution. A project that sets
		/// OptionExplicit Off keeps the name implicit (the stand-in gave the option as text, which the loader can't read).
		/// </summary>
		[Fact]
		public void DeclareLocalAndField_InVisualBasicWithoutOptionExplicit_DeclareTheUndeclaredName()
		{
			string source = "Public Class C\n    Function Twice(a As Integer) As Integer\n        result = a * 2\n        Return result\n    End Function\nEnd Class\n";
			string local = RunOnFile("L.vb", source, "SmartTagExecute", "3:9", "Declare Local");
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "L.vb"), source);
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string field = TextOf(Run(solution, "SmartTagExecute", "A/L.vb:3:9", "Declare Field"), "L.vb");
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework><OptionExplicit>Off</OptionExplicit></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "L.vb"), source);
			string off = TextOf(Run(solution, "SmartTagExecute", "A/L.vb:3:9", "Declare Local"), "L.vb");

			Assert.Contains("As Integer\n        Dim result As Integer = 0\n        result = a * 2\n", local);
			Assert.Contains("Public Class C\n    Private result As Integer\n    Function Twice(", field);
			Assert.Contains("As Integer\n        result = a * 2\n", off);
		}

		/// <summary>
		/// Declare Method on a Visual Basic call statement writes a Sub: the generator wrote the stub's void type as a
		/// Function "As void". The parameter takes the name of the caller's parameter as it is: 044's model counted no
		/// parameter as a local, so the core's naming took it for a member of the type and added a 1.
		/// </summary>
		[Fact]
		public void DeclareMethod_OnAVisualBasicCallStatement_WritesASub()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "M.vb");
			File.WriteAllText(file, "Public Class C\n    Sub F(a As Integer)\n        G(a)\n    End Sub\nEnd Class\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "3:9", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nPublic Class C\n    Sub F(a As Integer)\n        G(a)\n    End Sub\n"
				+ "    Private Sub G(ByVal a As Integer)\n        Throw New System.NotImplementedException\n    End Sub\nEnd Class", output);
		}
	}
}
