using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Declare Method (abstract), Inline Method, Encapsulate Method and Boolean to Enum, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Declare Method (abstract) at a call in an abstract class writes the called method abstract, with no body.</summary>
		[Fact]
		public void DeclareMethodAbstract_WritesTheMethodWithoutABody()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Abs.cs");
			File.WriteAllText(file, "abstract class A\n{\n  void F()\n  {\n    G(1);\n  }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Method (abstract)", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "5:5", "Ctrl+Shift+Q, Enter");

			Assert.Contains("Text of " + file + ":\nabstract class A\n{\n  void F()\n  {\n    G(1);\n  }\n  protected abstract void G(int param1);\n}\n", output.Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Inline Method on the method's declaration inlines its calls; the method stays, and Inline Method (and delete)
		/// removes it (the declaration was taken for a call and the file's text replaced by the inlined body).
		/// </summary>
		[Fact]
		public void InlineMethod_OnTheDeclaration_InlinesTheCalls()
		{
			string text = "class C\n{\n  int Twice(int a)\n  {\n    return a * 2;\n  }\n  int F()\n  {\n    return Twice(3) + 1;\n  }\n}\n";
			string inlined = text.Replace("    return Twice(3) + 1;", "        return 3 * 2 + 1;");
			string solution = WriteOneFileSolution("Inl.cs", text);
			string file = "Text of " + Path.Combine(_Home, "A", "Inl.cs") + ":\n";

			Assert.Contains(file + inlined, Run(solution, "SmartTagExecute", "A/Inl.cs:3:8", "Inline Method").Replace("\r\n", "\n"));
			Assert.Contains(file + inlined.Replace("  int Twice(int a)\n  {\n    return a * 2;\n  }\n", ""), Run(solution, "SmartTagExecute", "A/Inl.cs:3:8", "Inline Method (and delete)").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Encapsulate Method puts the new method at the picked target on lines of its own: a member below it with a doc
		/// comment starts on the next line (the method's closing brace was followed by the comment on its line).
		/// </summary>
		[Fact]
		public void EncapsulateMethod_EndsTheNewMethodsLineBeforeTheNextMembersComment()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Enc.cs");
			File.WriteAllText(file, "using System.Collections.Generic;\nclass C\n{\n  List<int> items; int n;\n  /// <summary>G</summary>\n  void G() { }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Encapsulate Method,Add", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "4:14", "Ctrl+Shift+Q, Down, Enter").Replace("\r\n", "\n");

			Assert.Contains("        items.Add(item);\n    }\n    /// <summary>G</summary>\n", output);
		}

		/// <summary>
		/// Boolean to Enum on a Visual Basic parameter compares the parameter's uses with the enum's member by value
		/// (<c>=</c>; <c>Is</c> compares references and doesn't compile on an enum).
		/// </summary>
		[Fact]
		public void BooleanToEnum_ComparesTheParameterByValueInVisualBasic()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "B.vb");
			File.WriteAllText(file, "Class C\n  Sub Show(visible As Boolean)\n    If visible Then\n      System.Console.WriteLine(1)\n    End If\n  End Sub\n  Sub F()\n    Show(True)\n  End Sub\nEnd Class\n");

			string output = Run(file, "SmartTagExecute", "2:25", "Boolean to Enum").Replace("\r\n", "\n");

			Assert.Contains("If visible = ShowParam.Success Then\n", output);
		}

		/// <summary>
		/// Inline Method at a call statement of a void method inlines the overload the arguments pick (044's
		/// ArgumentsHelper found no arguments for a call statement, so the call resolved to no method).
		/// </summary>
		[Fact]
		public void InlineMethod_OnACallStatement_InlinesTheOverloadTheArgumentsPick()
		{
			string text = "class C\n{\n  void Log(string s)\n  {\n    System.Console.WriteLine(s);\n  }\n  void Log(int n)\n  {\n    System.Console.WriteLine(n + 1);\n  }\n  void F()\n  {\n    Log(2);\n  }\n}\n";
			string solution = WriteOneFileSolution("O.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/O.cs:13:6", "Inline Method").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "O.cs") + ":\n" + text.Replace("    Log(2);", "        System.Console.WriteLine(2 + 1);"), output);
		}
	}
}
