using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Where 162's refactorings put the code they generate in Visual Basic files, and Boolean to Enum's offer, from the start.</summary>
	public partial class StartTests
	{
		const string ColorEnum = "Enum Color\n    Red\n    Green\nEnd Enum\n";

		/// <summary>
		/// A Visual Basic statement or member the code generator writes on its own ends its last line: Create Case Blocks
		/// from Enum put in front of a statement wrote "End SelectConsole.WriteLine(x)", Encapsulate Field put in front of
		/// the field wrote "End Property    Private count As Integer".
		/// </summary>
		[Fact]
		public void VisualBasicGeneratedCode_EndsItsLastLine()
		{
			Directory.CreateDirectory(_Home);
			string cases = Path.Combine(_Home, "Cases.vb");
			File.WriteAllText(cases, ColorEnum + "Class C\n    Sub M(c As Color)\n        Dim x As Color = c\n        Console.WriteLine(x)\n    End Sub\nEnd Class\n");
			string field = Path.Combine(_Home, "Field.vb");
			File.WriteAllText(field, "Class C\n    Private count As Integer\n    Sub M()\n        count = 1\n    End Sub\nEnd Class\n");

			string text = Run(cases, "SmartTagExecute", "7:13", "Create Case Blocks from Enum").Replace("\r\n", "\n");
			Assert.Contains("        Select Case x\n            Case Color.Red\n", text);
			Assert.Contains("\n        End Select\n        Console.WriteLine(x)\n    End Sub\n", text);

			text = Run(field, "SmartTagExecute", "2:13", "Encapsulate Field").Replace("\r\n", "\n");
			Assert.Contains("            count = value\n        End Set\n    End Property\n    Private count As Integer\n", text);
		}

		/// <summary>
		/// Create Case Blocks from Enum in Visual Basic puts the Select Case on lines of its own: on a parameter, at the
		/// method's code start (the language gave the end of the Sub line, "Sub M(c As Color)Select Case c"); in an empty
		/// Select Case, below its first line ("Select Case cCase Color.Red"); after the last statement, with no blank line
		/// before End Sub.
		/// </summary>
		[Fact]
		public void CreateCaseBlocks_InVisualBasic_PutsTheCasesOnLinesOfTheirOwn()
		{
			Directory.CreateDirectory(_Home);
			string parameter = Path.Combine(_Home, "Parameter.vb");
			File.WriteAllText(parameter, ColorEnum + "Class C\n    Sub M(c As Color)\n        Console.WriteLine(c)\n    End Sub\nEnd Class\n");
			string empty = Path.Combine(_Home, "Empty.vb");
			File.WriteAllText(empty, ColorEnum + "Class C\n    Sub M(c As Color)\n        Select Case c\n        End Select\n    End Sub\nEnd Class\n");
			string last = Path.Combine(_Home, "Last.vb");
			File.WriteAllText(last, ColorEnum + "Class C\n    Sub M(c As Color)\n        Dim x As Color = c\n    End Sub\nEnd Class\n");

			string text = Run(parameter, "SmartTagExecute", "6:11", "Create Case Blocks from Enum").Replace("\r\n", "\n");
			Assert.Contains("    Sub M(c As Color)\n        Select Case c\n            Case Color.Red\n", text);
			Assert.Contains("\n        End Select\n        Console.WriteLine(c)\n", text);

			text = Run(empty, "SmartTagExecute", "7:21", "Create Case Blocks from Enum").Replace("\r\n", "\n");
			Assert.Contains("        Select Case c\n            Case Color.Red\n", text);
			Assert.Contains("            Case Color.Green\n", text);

			text = Run(last, "SmartTagExecute", "7:13", "Create Case Blocks from Enum").Replace("\r\n", "\n");
			Assert.Contains("        Dim x As Color = c\n        Select Case x\n", text);
			Assert.Contains("\n        End Select\n    End Sub\n", text);
		}

		/// <summary>
		/// For to ForEach is offered on a Visual Basic For that declares its counter (For i As Integer = 0 To ...): the
		/// provider looked for the counter among the loop's initializers only, where the Visual Basic loop has none.
		/// (items(i) reads as a call to the parser, so the counter stays, counted in the loop.)
		/// </summary>
		[Fact]
		public void ForToForEach_InVisualBasic_TakesTheCounterTheLoopDeclares()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "For.vb");
			File.WriteAllText(file, "Class C\n    Sub M(items As Integer())\n        For i As Integer = 0 To items.Length - 1\n            Console.WriteLine(items(i))\n        Next\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "3:9", "For to ForEach").Replace("\r\n", "\n");

			Assert.Contains("        Dim i As Integer = 0\n        For Each item As Integer In items\n            Console.WriteLine(items(i))\n            i = i + 1\n        Next\n", text);
		}

		/// <summary>
		/// Encapsulate Property on a Visual Basic field whose type has an auto-implemented property writes a property that
		/// reads and writes it through the field: with no accessor blocks on the target, it wrote an auto-implemented property
		/// of its own, which reaches nothing.
		/// </summary>
		[Fact]
		public void EncapsulateProperty_InVisualBasic_ReadsAndWritesAnAutoImplementedProperty()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Enc.vb");
			File.WriteAllText(file, "Class D\n    Public Property P As Integer\nEnd Class\nClass C\n    Private d As D\nEnd Class\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Encapsulate Property,P", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string text = Run(file, "Keys", "5:13", "Ctrl+Shift+Q, Down, Enter").Replace("\r\n", "\n");

			Assert.Contains("    Public Property PD As Integer\n        Get\n            Return d.P\n        End Get\n        Set(ByVal value As Integer)\n            d.P = value\n        End Set\n    End Property\n    Private d As D\n", text);
		}

		/// <summary>
		/// Encapsulate Event in a one-project Visual Basic solution types the new event by the target event's type named
		/// through the project's imports (an SDK-style project imports System): the project served no imports, the type
		/// resolved to nothing, and the event was written As Object, with no RaiseEvent.
		/// </summary>
		[Fact]
		public void EncapsulateEvent_InAVisualBasicProject_ResolvesTheTypeThroughTheProjectsImports()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "Enc.vb"), "Class D\n    Public Event E As EventHandler\nEnd Class\nClass C\n    Private d As D\nEnd Class\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Encapsulate Event,E", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string text = Run(solution, "Keys", "A/Enc.vb:5:13", "Ctrl+Shift+Q, Down, Enter").Replace("\r\n", "\n");

			Assert.Contains("    Public Custom Event ED As System.EventHandler\n        AddHandler(ByVal value As System.EventHandler)\n            AddHandler d.E, value\n", text);
			Assert.Contains("        RaiseEvent(ByVal sender As Object, ByVal e As System.EventArgs)\n        End RaiseEvent\n    End Event\n", text);
		}

		/// <summary>
		/// Consolidate Using Statements is offered on a Visual Basic Using keyword: the parser gave a Using's variable the
		/// whole statement's range, so the caret could never stand before the variable, where the provider is offered.
		/// </summary>
		[Fact]
		public void ConsolidateUsingStatements_InVisualBasic_JoinsTheNestedUsings()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Using.vb");
			File.WriteAllText(file, "Imports System.IO\nClass C\n    Sub M()\n        Using a As New StringReader(\"a\")\n            Using b As New StringReader(\"b\")\n                Console.WriteLine(a.ReadLine() & b.ReadLine())\n            End Using\n        End Using\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "4:9", "Consolidate Using Statements").Replace("\r\n", "\n");

			Assert.Contains("        Using a As StringReader = New StringReader(\"a\"), b As StringReader = New StringReader(\"b\")\n            Console.WriteLine(a.ReadLine() & b.ReadLine())\n        End Using\n    End Sub\n", text);
		}

		/// <summary>
		/// Boolean to Enum is offered on the return type of a method whose every path returns (its rule asked the flow
		/// analysis for no break at all, which a method ending in a return never gives): the method returns a new enum's
		/// values and its callers compare with them.
		/// </summary>
		[Fact]
		public void BooleanToEnum_OnAMethodsReturnType_ReturnsTheEnumsValues()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Bool.cs");
			File.WriteAllText(file, "class C\n{\n    bool IsOn(int x)\n    {\n        return x > 0;\n    }\n    void M()\n    {\n        bool b = IsOn(1);\n    }\n}\n");

			string text = Run(file, "SmartTagExecute", "3:5", "Boolean to Enum").Replace("\r\n", "\n");

			Assert.Contains("    IsOnResult IsOn(int x)\n    {\n        return x > 0 ? IsOnResult.Success : IsOnResult.Failure;\n", text);
			Assert.Contains("bool b = IsOn(1) == IsOnResult.Success;", text);
			Assert.Contains("enum IsOnResult\n{\n    Success,\n    Failure\n}", text);
		}
	}
}
