using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's code providers (Code_Creation and the others) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add Getter declares the System namespace reference above a file's first type when that type is an enum: the
		/// core's filter of a file's root elements named the lite model's enum kind, not the element model's, so the
		/// enum was passed over and the using went after it.
		/// </summary>
		[Fact]
		public void AddGetter_DeclaresTheNamespaceReferenceAboveAFirstEnum()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "G.cs");
			File.WriteAllText(file, "enum E { A, B }\nclass C\n{\n    int _x;\n    public int X\n    {\n        set { _x = value; }\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "5:16", "Add Getter").Replace("\r\n", "\n");

			Assert.Contains(":\nusing System;\nenum E { A, B }\nclass C\n", output);
		}

		/// <summary>
		/// Add Else Statement in Visual Basic writes the Else before the If's End If: the Else was built apart from the If,
		/// whose code then closed with End If before it.
		/// </summary>
		[Fact]
		public void AddElseStatement_InVisualBasic_WritesTheElseBeforeEndIf()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "E.vb");
			File.WriteAllText(file, "Class C\n    Function F(ByVal a As Integer) As Integer\n        If a > 0 Then\n            Return 1\n        End If\n        Return 0\n    End Function\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "3:9", "Add Else Statement").Replace("\r\n", "\n");

			Assert.Contains("        If a > 0 Then\n            Return 1\n        Else\n", output);
			Assert.Contains("\n        End If\n        Return 0\n    End Function\n", output);
		}

		/// <summary>
		/// Create Event Trigger in Visual Basic leaves the event on a line of its own: the trigger's code, inserted before the
		/// event, ended with End Sub and no line break.
		/// </summary>
		[Fact]
		public void CreateEventTrigger_InVisualBasic_LeavesTheEventOnALineOfItsOwn()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "T.vb");
			File.WriteAllText(file, "Class C\n    Public Event Changed As System.EventHandler\nEnd Class\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Event Trigger", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "2:18", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("        RaiseEvent Changed(sender, e)\n    End Sub\n    Public Event Changed As System.EventHandler\nEnd Class\n", output);
		}

		/// <summary>
		/// Convert to Function in Visual Basic writes the As clause after the Sub's closing parenthesis: it was inserted a
		/// column past the line's end, a place the editor has not, and went to the file's start.
		/// </summary>
		[Fact]
		public void ConvertToFunction_InVisualBasic_WritesTheAsClauseAfterTheParameters()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "F.vb");
			File.WriteAllText(file, "Class C\n    Sub F(ByVal a As Integer)\n        Return a * 2\n    End Sub\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "3:9", "Convert to Function").Replace("\r\n", "\n");

			Assert.Contains(":\nClass C\n    Function F(ByVal a As Integer) As Integer\n        Return a * 2\n    End Function\nEnd Class\n", output);
		}

		/// <summary>
		/// Implement IEquatable and Implement IComparable in Visual Basic write members that compile, on lines of their own
		/// below an indented Implements statement: the members went onto the type's header line, the Visual Basic code
		/// generator wrote C#'s type keywords (bool, int, object) and a type check without TypeOf, and the Implements
		/// statement left out a generic interface's type arguments and stood at the margin.
		/// </summary>
		[Fact]
		public void ImplementInterfaces_InVisualBasic_WriteCompilingMembersBelowTheImplementsStatement()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "P.vb");
			File.WriteAllText(file, "Imports System\nPublic Class P\n    Private _name As String\n    Private _age As Integer\nEnd Class\n");

			string equatable = Run(file, "SmartTagExecute", "2:15", "Implement IEquatable").Replace("\r\n", "\n");
			string comparable = Run(file, "SmartTagExecute", "2:15", "Implement IComparable").Replace("\r\n", "\n");

			Assert.Contains("Public Class P\n    Implements IEquatable(Of P)\n    Public Overrides Function Equals(ByVal obj As Object) As Boolean\n        If TypeOf obj Is P Then\n", equatable);
			Assert.Contains("    Public Overrides Function GetHashCode() As Integer\n", equatable);
			Assert.Contains("    End Function\n    Private _name As String\n", equatable);
			Assert.Contains("Public Class P\n    Implements IComparable, IComparable(Of P)\n    Public Function CompareTo(ByVal obj As Object) As Integer Implements IComparable.CompareTo\n", comparable);
			Assert.Contains("        Dim result As Integer = 0\n", comparable);
		}

		/// <summary>
		/// Add Initialization (through parameter) passes the new argument where the constructor is called: the call
		/// update took the reference search's method calls but not its object creations, so `new C()` was left without it.
		/// </summary>
		[Fact]
		public void AddInitializationThroughParameter_PassesTheArgumentToTheObjectCreations()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "F.cs"), "class C\n{\n    private int count;\n    public C()\n    {\n    }\n    void M()\n    {\n        new C();\n    }\n}\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A\\A.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = TextOf(Run(solution, "SmartTagExecute", "A/F.cs:3:17", "Add Initialization (through parameter)"), "F.cs");

			Assert.Contains("    public C(int count)\n    {\n        this.count = count;\n    }\n", output);
			Assert.Contains("        new C(0);\n", output);
		}

		/// <summary>
		/// An enum declared in another file of the project resolves: Declare Enum Element adds the element to it, and
		/// Declare Enum is not offered again. The project's symbols left every enum out (the lite converter took the
		/// enum kind no element has, not the enumeration's), so its references resolved to nothing.
		/// </summary>
		[Fact]
		public void EnumOfAnotherFile_TakesTheDeclaredElement()
		{
			string solution = WriteOneFileSolution("E.cs", "class C\n{\n    public void Use()\n    {\n        Shade s = Shade.Light;\n    }\n}\n");
			File.WriteAllText(Path.Combine(_Home, "A", "Shade.cs"), "public enum Shade\n{\n    Dark\n}\n");

			string element = TextOf(Run(solution, "SmartTagExecute", "A/E.cs:5:25", "Declare Enum Element"), "Shade.cs");
			string declared = Run(solution, "SmartTagExecute", "A/E.cs:5:9", "Declare Enum");

			Assert.Contains(":\npublic enum Shade\n{\n    Dark,\n    Light\n}\n", element);
			Assert.DoesNotContain("Shade1.cs", declared);
		}
	}
}
