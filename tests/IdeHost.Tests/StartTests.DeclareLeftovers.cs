using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's and 162's declare providers into types written on one line, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Method into a Visual Basic class written on one line, with a member and with none: the formatter lays the
		/// class out over lines (its End statement stayed after the stub's End Sub), and the code block start of the class
		/// with no member is before its End statement (the stub went after the class).
		/// </summary>
		[Fact]
		public void DeclareMethod_IntoAOneLineVisualBasicClassLaysTheClassOut()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string user = "\nPublic Class U\n    Sub M()\n        Dim c As New C()\n        c.G(1)\n    End Sub\nEnd Class\n";
			string stub = "    Public Sub G(ByVal param1 As Integer)\n        Throw New System.NotImplementedException\n    End Sub\nEnd Class\nPublic Class U\n";
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			File.WriteAllText(Path.Combine(_Home, "A", "D.vb"), "Public Class C : Private x As Integer : End Class" + user);
			string member = TextOf(Run(solution, "Keys", "A/D.vb:5:11", "Ctrl+Shift+Q, Enter"), "D.vb");
			File.WriteAllText(Path.Combine(_Home, "A", "D.vb"), "Public Class C : End Class" + user);
			string empty = TextOf(Run(solution, "Keys", "A/D.vb:5:11", "Ctrl+Shift+Q, Enter"), "D.vb");

			Assert.Contains(":\nPublic Class C\n    Private x As Integer\n" + stub, member);
			Assert.Contains(":\nPublic Class C\n" + stub, empty);
		}

		/// <summary>
		/// Declare Property (auto-implemented) writes the property on a line of its own, and into a class written on one line
		/// the formatter lays the class out: the C# generator ends the property with no line break, which joined it to the
		/// member below and kept the class on one line.
		/// </summary>
		[Fact]
		public void DeclareAutoImplementedProperty_WritesThePropertyOnALineOfItsOwn()
		{
			string user = "class U\n{\n    void M()\n    {\n        new C().P = 1;\n    }\n}\n";
			string laidOut = "class C\n{\n    public int P { get; set; }\n    int x;\n}\nclass U\n";
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Property (auto-implemented)", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string lines = TextOf(Run(WriteOneFileSolution("D.cs", "class C\n{\n    int x;\n}\n" + user), "Keys", "A/D.cs:9:17", "Ctrl+Shift+Q, Enter"), "D.cs");
			string oneLine = TextOf(Run(WriteOneFileSolution("D.cs", "class C { int x; }\n" + user), "Keys", "A/D.cs:6:17", "Ctrl+Shift+Q, Enter"), "D.cs");

			Assert.Contains(laidOut, lines);
			Assert.Contains(laidOut, oneLine);
		}
	}
}
