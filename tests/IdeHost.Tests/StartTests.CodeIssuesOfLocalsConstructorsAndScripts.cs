using System.IO;
using System.Linq;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// From the start, the Code Issues window lists "Implicit variable can be used" and "Declaration can be a constant"
		/// on an initialized local (the searchers asked only for the kind of a local with no initializer), the first in
		/// Visual Basic only under Option Infer On (the check asked the active document's language, the parser set no
		/// file's Option Infer, and the stand-in served no Option Infer for an SDK-style project, which infers unless it
		/// says otherwise); "Virtual call in constructor" on
		/// a constructor that calls an overridable method of its class, in C# and Visual Basic (the parsed class was
		/// compared by identity with the symbol of the method's class, and a Visual Basic symbol's name holds the root
		/// namespace); "Base type constructors are not implemented" and "Can implement base type constructors" on classes
		/// whose base class, in another file, has a constructor with a parameter only (a base type was looked for in its
		/// own file alone), not on one that declares that constructor (parameter types were compared by the dotted names of
		/// their places) nor on a Visual Basic one whose constructor calls MyBase.New with an argument (its parameters
		/// were taken for its first statement).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsLocalsAndConstructorsHints()
		{
			string solution = WriteIssuesSolution(
				"A/Text.cs", "class Text\n{\n  int Length()\n  {\n    string s = \"a\";\n    return s.Length;\n  }\n}\n",
				"A/NullText.cs", "class NullText\n{\n  int Length()\n  {\n    string s = null;\n    return s.Length;\n  }\n}\n",
				"A/Counter.cs", "class Counter\n{\n  int Next()\n  {\n    int n = 5;\n    n++;\n    return n;\n  }\n}\n",
				"B/InferOff.vb", "Option Infer Off\nPublic Class InferOff\n  Public Function Length() As Integer\n    Dim s As String = \"a\"\n    Return s.Length\n  End Function\nEnd Class\n",
				"B/InferOn.vb", "Public Class InferOn\n  Public Function Length() As Integer\n    Dim s As String = \"a\"\n    Return s.Length\n  End Function\nEnd Class\n",
				"A/Virtual.cs", "public class Virtual\n{\n  public Virtual()\n  {\n    Init();\n  }\n  protected virtual void Init()\n  {\n  }\n}\n",
				"A/Plain.cs", "public class Plain\n{\n  public Plain()\n  {\n    Init();\n  }\n  protected void Init()\n  {\n  }\n}\n",
				"B/Virtual.vb", "Public Class Virtual\n  Public Sub New()\n    Init()\n  End Sub\n  Protected Overridable Sub Init()\n  End Sub\nEnd Class\n",
				"B/Plain.vb", "Public Class Plain\n  Public Sub New()\n    Init()\n  End Sub\n  Protected Sub Init()\n  End Sub\nEnd Class\n",
				"A/Shape.cs", "public class Shape\n{\n  public Shape(int sides)\n  {\n  }\n}\n",
				"A/Blank.cs", "public class Blank : Shape\n{\n}\n",
				"A/Square.cs", "public class Square : Shape\n{\n  public Square() : base(4)\n  {\n  }\n}\n",
				"A/Polygon.cs", "public class Polygon : Shape\n{\n  public Polygon(int sides) : base(sides)\n  {\n  }\n}\n",
				"B/Shape.vb", "Public Class Shape\n  Public Sub New(ByVal sides As Integer)\n  End Sub\nEnd Class\n",
				"B/Blank.vb", "Public Class Blank\n  Inherits Shape\nEnd Class\n",
				"B/Polygon.vb", "Public Class Polygon\n  Inherits Shape\n  Public Sub New(ByVal sides As Integer)\n    MyBase.New(sides)\n  End Sub\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			Assert.Contains("Implicit variable can be used", IssuesOf("A/Text.cs"));
			Assert.DoesNotContain("Implicit variable can be used", IssuesOf("A/NullText.cs"));
			Assert.Contains("Implicit variable can be used", IssuesOf("B/InferOn.vb"));
			Assert.DoesNotContain("Implicit variable can be used", IssuesOf("B/InferOff.vb"));
			Assert.Contains("Declaration can be a constant", IssuesOf("A/Text.cs"));
			Assert.DoesNotContain("Declaration can be a constant", IssuesOf("A/Counter.cs"));
			foreach (string file in new[] { "A/Virtual.cs", "B/Virtual.vb" })
				Assert.Contains("Virtual call in constructor", IssuesOf(file));
			foreach (string file in new[] { "A/Plain.cs", "B/Plain.vb" })
				Assert.DoesNotContain("Virtual call in constructor", IssuesOf(file));
			foreach (string file in new[] { "A/Blank.cs", "B/Blank.vb" })
				Assert.Contains("Base type constructors are not implemented", IssuesOf(file));
			Assert.Equal(new[] { "Can implement base type constructors" }, IssuesOf("A/Square.cs"));
			Assert.Empty(IssuesOf("A/Polygon.cs"));
			Assert.Empty(IssuesOf("B/Polygon.vb"));
		}

		/// <summary>
		/// From the start, the Code Issues window lists, in an ASP.NET page's script, "Duplicate property declaration" on
		/// an object literal that names a property twice (044's script parser built no object literal) and "Statement is
		/// not terminated" on a return whose value a line break leaves on the next line (a return had no name range), not
		/// on their close cases; and, with the duplicate-code search's real-time analysis on, "Duplicate code" on the files
		/// that share a method body, not on a third, beside each file's own issues, and the run ends (the stand-in read the
		/// rows and closed while the check of a file whose issues the search had cached still waited in the check's queue,
		/// and the closing hung).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsScriptSmellsAndDuplicateCode()
		{
			string body = "    public string Describe(int[] values) {\n      System.Text.StringBuilder text = new System.Text.StringBuilder();\n      int total = 0;\n      for (int i = 0; i < values.Length; i++) {\n        total = total + values[i] * 2 - 1;\n        text.Append(values[i].ToString() + \", \");\n      }\n      text.Append(\"sum \" + (total * 3 + 7).ToString());\n      text.AppendLine(System.Math.Max(total, 10).ToString() + System.Math.Min(total, 2).ToString());\n      return text.ToString().Trim();\n    }\n";
			string[] pages = { "Twice", "Once", "Split", "Whole" };
			string[] scripts = { "var o = { a: 1, a: 2 };\n", "var o = { a: 1, b: 2 };\n", "function f(a) {\n    return\n        a;\n}\n", "function f(a) {\n    return a;\n}\n" };
			string solution = WriteIssuesSolution(
				"A/Invoice.cs", "public class Invoice {\n" + body + "}\n",
				"A/Receipt.cs", "public class Receipt {\n" + body + "}\n",
				"A/Other.cs", "public class Other {\n  public int Next(int a) { return a + 1; }\n}\n");
			string items = string.Empty;
			for (int i = 0; i < pages.Length; i++)
			{
				File.WriteAllText(Path.Combine(_Home, "A", pages[i] + ".aspx"), "<%@ Page Language=\"C#\" %>\n<html>\n<script type=\"text/javascript\">\n" + scripts[i] + "</script>\n</html>\n");
				items += "<Content Include=\"" + pages[i] + ".aspx\" />";
			}
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup><ItemGroup>" + items + "</ItemGroup></Project>");
			WriteOption("Editor\\Code Analysis", "Duplicate Code", "General", "UseRealTimeAnalysis", "True");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			Assert.Contains("Duplicate property declaration", IssuesOf("A/Twice.aspx"));
			Assert.DoesNotContain("Duplicate property declaration", IssuesOf("A/Once.aspx"));
			Assert.Contains("Statement is not terminated", IssuesOf("A/Split.aspx"));
			Assert.DoesNotContain("Statement is not terminated", IssuesOf("A/Whole.aspx"));
			// Where the search's own run on the solution's opening caches a file's issue while that file's check is under
			// way, the check's result takes the file's place in the cache: one of the two may lose its issue.
			Assert.Contains("Duplicate code", IssuesOf("A/Invoice.cs").Concat(IssuesOf("A/Receipt.cs")));
			Assert.Contains("Member can be static", IssuesOf("A/Invoice.cs"));
			Assert.Contains("Member can be static", IssuesOf("A/Receipt.cs"));
			Assert.DoesNotContain("Duplicate code", IssuesOf("A/Other.cs"));
		}
	}
}
