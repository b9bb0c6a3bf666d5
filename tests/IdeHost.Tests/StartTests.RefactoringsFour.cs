using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Consolidate Conditional Blocks, Combine Conditionals, Use Explicit Notation, Create Case Blocks from Enum, Extract Interface, Add to Interface, Split Multi-variable Declaration and Encapsulate Field, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Consolidate Conditional Blocks on an if whose branches run the same loop with variables of other names, declared
		/// with a type or with <c>var</c>, writes the else branch's statements with the if branch's variable (the renamed
		/// text was joined without its line breaks, and the statement's line was not found); in Visual Basic the loop keeps
		/// the counter it declares (held as the loop's implicit variable, not among its initializers) and the statements
		/// take no C# terminator.
		/// </summary>
		[Fact]
		public void ConsolidateConditionalBlocks_RenamesTheElseLoopsVariable()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Loops.cs");
			foreach (string type in new[] { "int", "var" })
			{
				File.WriteAllText(file, "class C\n{\n    void M(bool a, int n)\n    {\n        if (a)\n        {\n            for (" + type + " i = 0; i < n; i++)\n                System.Console.WriteLine(i);\n        }\n        else\n        {\n            for (" + type + " j = 0; j < n; j++)\n                System.Console.WriteLine(j + 1);\n        }\n    }\n}\n");

				string output = Run(file, "SmartTagExecute", "5:9", "Consolidate Conditional Blocks").Replace("\r\n", "\n");

				Assert.Contains("    {\n        for (" + type + " i = 0; i < n; i++)\n        {\n            if (a)\n                System.Console.WriteLine(i);\n            else\n                System.Console.WriteLine(i + 1);\n        }\n    }\n", output);
			}
			string vb = Path.Combine(_Home, "Loops.vb");
			File.WriteAllText(vb, "Class C\n    Sub M(a As Boolean, n As Integer)\n        If a Then\n            For i As Integer = 0 To n\n                System.Console.WriteLine(i)\n            Next\n        Else\n            For j As Integer = 0 To n\n                System.Console.WriteLine(j + 1)\n            Next\n        End If\n    End Sub\nEnd Class\n");

			string vbOutput = Run(vb, "SmartTagExecute", "3:9", "Consolidate Conditional Blocks").Replace("\r\n", "\n");

			Assert.Contains("        For i As Integer = 0 To n\n            If a Then\n                System.Console.WriteLine(i)\n            Else\n                System.Console.WriteLine(i + 1)\n            End If\n        Next\n", vbOutput);
		}

		/// <summary>Two uses of the else loop's variable on one line, its name longer than the if loop's, are each renamed in place.</summary>
		[Fact]
		public void ConsolidateConditionalBlocks_RenamesTwoUsesOnOneLine()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Twice.cs");
			File.WriteAllText(file, "class C\n{\n    void M(bool a, int n)\n    {\n        if (a)\n        {\n            for (int i = 0; i < n; i++)\n                System.Console.WriteLine(i);\n        }\n        else\n        {\n            for (int jj = 0; jj < n; jj++)\n                System.Console.WriteLine(jj * jj);\n        }\n    }\n}\n");

			Assert.Contains("            else\n                System.Console.WriteLine(i * i);\n", Run(file, "SmartTagExecute", "5:9", "Consolidate Conditional Blocks").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Use Explicit Notation on a Visual Basic nullable type writes <c>Nullable(Of Integer)</c> (the type's name was
		/// given with a trailing space, written before the type arguments).
		/// </summary>
		[Fact]
		public void UseExplicitNotation_WritesTheGenericFormInVisualBasic()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "N.vb");
			File.WriteAllText(file, "Class C\n    Function M() As Integer\n        Dim value As Integer? = Nothing\n        Return value\n    End Function\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "3:23", "Use Explicit Notation").Replace("\r\n", "\n");

			Assert.Contains("        Dim value As Nullable(Of Integer) = Nothing\n", output);
		}

		/// <summary>
		/// Combine Conditionals on two ifs in a row with the same body joins their conditions with the short-circuit or
		/// (<c>||</c>, <c>OrElse</c>), so the second is still evaluated only where the first is false.
		/// </summary>
		[Fact]
		public void CombineConditionals_JoinsTheConditionsWithTheShortCircuitOr()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Or.cs");
			File.WriteAllText(file, "class C\n{\n    int M(bool a, bool b)\n    {\n        if (a)\n            return 1;\n        if (b)\n            return 1;\n        return 0;\n    }\n}\n");
			string vb = Path.Combine(_Home, "Or.vb");
			File.WriteAllText(vb, "Class C\n    Function M(a As Boolean, b As Boolean) As Integer\n        If a Then\n            Return 1\n        End If\n        If b Then\n            Return 1\n        End If\n        Return 0\n    End Function\nEnd Class\n");

			Assert.Contains("    {\n        if (a || b)\n            return 1;\n        return 0;\n", Run(file, "SmartTagExecute", "5:9", "Combine Conditionals").Replace("\r\n", "\n"));
			Assert.Contains("        If a OrElse b Then\n            Return 1\n        End If\n        Return 0\n", Run(vb, "SmartTagExecute", "3:9", "Combine Conditionals").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Create Case Blocks from Enum on a parameter writes the switch at the body's start on lines of its own: the
		/// statement that followed (or the method's closing brace) stays on its own line after the switch's brace.
		/// </summary>
		[Fact]
		public void CreateCaseBlocks_OnAParameterEndsTheSwitchsLine()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Case.cs");
			File.WriteAllText(file, "enum Color { Red, Green }\nclass C\n{\n    void M(Color c)\n    {\n        int x = 1;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "4:18", "Create Case Blocks from Enum").Replace("\r\n", "\n");

			Assert.Contains("                break;\n        }\n        int x = 1;\n    }\n", output);
		}

		/// <summary>
		/// Extract Interface and Add to Interface in Visual Basic: the interface's members are written with no visibility,
		/// and each class member the interface takes implements it through its Implements clause (Extract Interface wrote
		/// none; Add to Interface wrote the interface's name after a dot).
		/// </summary>
		[Fact]
		public void ExtractInterface_InVisualBasic_ImplementsTheMembers()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Account.vb");
			File.WriteAllText(file, "Class Account\n    Public Property Balance As Integer\n    Public Sub Deposit(amount As Integer)\n        Balance += amount\n    End Sub\nEnd Class\n");
			string shape = Path.Combine(_Home, "Square.vb");
			File.WriteAllText(shape, "Interface IShape\n    Function Area() As Integer\nEnd Interface\nClass Square\n    Implements IShape\n    Public Side As Integer\n    Public Function Area() As Integer Implements IShape.Area\n        Return Side * Side\n    End Function\n    Public Function Perimeter() As Integer\n        Return 4 * Side\n    End Function\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "1:7", "Extract Interface").Replace("\r\n", "\n");
			string added = Run(shape, "SmartTagExecute", "10:21", "Add to Interface").Replace("\r\n", "\n");

			Assert.Contains("Friend Interface IAccount\n    Property Balance As Integer\n    Sub Deposit(ByVal amount As Integer)\nEnd Interface\n", output);
			Assert.Contains("    Implements IAccount\n    Public Property Balance As Integer Implements IAccount.Balance\n    Public Sub Deposit(amount As Integer) Implements IAccount.Deposit\n", output);
			Assert.Contains("Interface IShape\n    Function Perimeter() As Integer\n", added);
			Assert.Contains("    Public Function Perimeter() As Integer Implements IShape.Perimeter\n", added);
		}

		/// <summary>
		/// A Visual Basic declaration of several variables: Split Multi-variable Declaration writes each variable's own
		/// declaration in place of the whole statement (the first variable's range began at its name, so its Dim was
		/// written twice), and Encapsulate Field takes the second name of <c>Private _a, _b As Integer</c> (the first
		/// name's range ran over it to the type).
		/// </summary>
		[Fact]
		public void SplitMultivariableDeclaration_InVisualBasic_ReplacesTheDim()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Split.vb");
			File.WriteAllText(file, "Class C\n    Function M() As Integer\n        Dim c, d As Integer\n        Return c + d\n    End Function\nEnd Class\n");
			string fields = Path.Combine(_Home, "Fields.vb");
			File.WriteAllText(fields, "Class C\n    Private _a, _b As Integer\n    Function M() As Integer\n        Return _a + _b\n    End Function\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "3:13", "Split Multi-variable Declaration").Replace("\r\n", "\n");
			string encapsulated = Run(fields, "SmartTagExecute", "2:18", "Encapsulate Field").Replace("\r\n", "\n");

			Assert.Contains("    Function M() As Integer\n        Dim c As Integer\n        Dim d As Integer\n        Return c + d\n", output);
			Assert.Contains("    Public Property B As Integer\n        Get\n            Return _b\n", encapsulated);
			Assert.Contains("        Return _a + B\n", encapsulated);
		}
	}
}
