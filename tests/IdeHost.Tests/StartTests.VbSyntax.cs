using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings on Visual Basic's anonymous types and XML literals, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Name Anonymous Type and Make Explicit (and Name Anonymous Type) on New With {...}: the Visual Basic parser
		/// built no creation for it, so neither was offered.
		/// </summary>
		[Fact]
		public void NameAnonymousType_InVisualBasic_DeclaresTheClassAndCreatesIt()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Anon.vb");
			string source = "Module M\n    Function F() As Integer\n        Dim p = New With {.X = 1, .Y = 2}\n        Return p.X\n    End Function\nEnd Module\n";
			File.WriteAllText(file, source);

			string named = Run(file, "SmartTagExecute", "3:13", "Name Anonymous Type").Replace("\r\n", "\n");
			File.WriteAllText(file, source);
			string explicitType = Run(file, "SmartTagExecute", "3:13", "Make Explicit (and Name Anonymous Type)").Replace("\r\n", "\n");

			Assert.Contains("    Public NotInheritable Class AnonymousType\n", named);
			Assert.Contains("        Public Sub New(ByVal x As Integer, ByVal y As Integer)\n", named);
			Assert.Contains("        Dim p = New AnonymousType(1, 2)\n", named);
			Assert.Contains("        Dim p As AnonymousType = New AnonymousType(1, 2)\n", explicitType);
		}

		/// <summary>
		/// Extract XML Literal to Resource, in a Visual Basic project, moves the literal to a new Resources.resx and parses
		/// it from there (the parser built no element for an XML literal); the resource class lies in the project's root
		/// namespace, which a Visual Basic file doesn't write, so the call compiles.
		/// </summary>
		[Fact]
		public void ExtractXmlLiteralToResource_InVisualBasic_MovesTheLiteralToAResource()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "X.vb"), "Imports System.Xml.Linq\nModule M\n    Sub F()\n        Dim x = <a>text</a>\n        Console.WriteLine(x)\n    End Sub\nEnd Module\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/X.vb:4:18", "Extract XML Literal to Resource"), "X.vb");

			Assert.Contains("        Dim x = XElement.Parse(Resources.a)\n", text);
			Assert.Contains("<value>&lt;a&gt;text&lt;/a&gt;</value>", File.ReadAllText(Path.Combine(_Home, "A", "Resources.resx")));
			string designer = File.ReadAllText(Path.Combine(_Home, "A", "Resources.Designer.vb"));
			Assert.DoesNotContain("Namespace", designer);
			Assert.Contains("Friend Shared ReadOnly Property a() As String", designer);
		}
	}
}
