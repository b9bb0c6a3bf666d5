using System.Linq;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// From the start, the Code Issues window lists the compiler errors of member bodies and params parameters in C#
		/// and Visual Basic, and not their close cases: a C# method, constructor, destructor or operator written without
		/// a body, and Visual Basic's MustOverride, Declare and interface methods, have no body in the parsed tree (every
		/// method had one, so an abstract, extern or interface method was listed as declaring a body and a bodiless one
		/// not as missing it); a Visual Basic parameter whose name carries the array rank (ParamArray a() As Integer) is
		/// an array (it was of the element type, so not a single dimensional array); a method after one with a params
		/// fault is not listed for it too (the searcher kept the fault's range from method to method); and a Visual
		/// Basic Function lambda's ParamArray parameter is listed (only Sub lambdas were looked at).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsBodyAndParamsErrors()
		{
			string solution = WriteIssuesSolution(
				"A/Bodies.cs", "abstract class Shape\n{\n  public abstract void Draw();\n  [System.Runtime.InteropServices.DllImport(\"x\")]\n  public static extern void Beep();\n}\ninterface IShape\n{\n  void Draw();\n}\n",
				"A/NoBody.cs", "class Box\n{\n  public void Draw();\n}\n",
				"A/NoConstructorBody.cs", "class Box\n{\n  public Box();\n}\n",
				"A/NoDestructorBody.cs", "class Box\n{\n  ~Box();\n}\n",
				"A/NoOperatorBody.cs", "class Box\n{\n  public static Box operator -(Box a);\n}\n",
				"A/Params.cs", "class Sum\n{\n  void Cells(params int[,] a)\n  {\n  }\n  void Rows(params int[] a)\n  {\n  }\n  void Last(params int[] a, int b)\n  {\n  }\n  void First(int b, params int[] a)\n  {\n  }\n  public static Sum operator +(Sum a, params Sum[] b)\n  {\n    return a;\n  }\n  public static Sum operator -(Sum a, Sum b)\n  {\n    return a;\n  }\n}\n",
				"B/Bodies.vb", "MustInherit Class Shape\n  Public MustOverride Sub Draw()\n  Declare Sub Beep Lib \"x\" ()\nEnd Class\nInterface IShape\n  Sub Draw()\nEnd Interface\n",
				"B/Params.vb", "Class Sum\n  Sub Rows(ByVal ParamArray a() As Integer)\n  End Sub\nEnd Class\n",
				"B/Lambda.vb", "Class Sum\n  Sub Count()\n    Dim f = Function(ByVal ParamArray a() As Integer) a.Length\n  End Sub\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			foreach (string file in new[] { "A/Bodies.cs", "B/Bodies.vb" })
			{
				Assert.DoesNotContain("Abstract member cannot declare a body", IssuesOf(file));
				Assert.DoesNotContain("Extern member cannot declare a body", IssuesOf(file));
				Assert.DoesNotContain("Interface member cannot have a definition", IssuesOf(file));
			}
			Assert.Contains("Member must declare a body because it is not marked abstract or extern", IssuesOf("A/NoBody.cs"));
			Assert.Contains("Constructor must declare a body", IssuesOf("A/NoConstructorBody.cs"));
			Assert.Contains("Destructor must declare a body", IssuesOf("A/NoDestructorBody.cs"));
			Assert.Contains("Operator must declare a body", IssuesOf("A/NoOperatorBody.cs"));

			Assert.DoesNotContain("The params parameter must be a single dimensional array", IssuesOf("B/Params.vb"));

			Assert.Single(IssuesOf("A/Params.cs").Where(issue => issue == "The params parameter must be a single dimensional array"));
			Assert.Single(IssuesOf("A/Params.cs").Where(issue => issue == "The params parameter must be the last parameter in a formal parameter list"));
			Assert.Single(IssuesOf("A/Params.cs").Where(issue => issue == "Operator cannot have 'params' parameter"));

			Assert.Contains("Lambda expression cannot have 'params' parameter", IssuesOf("B/Lambda.vb"));
		}

		/// <summary>
		/// From the start, the Code Issues window lists the errors and hints of statements in C# and Visual Basic, and not
		/// their close cases: a return in a finally block, a yield in a catch or finally block or in a try block with a
		/// catch (not in Visual Basic, which allows that), an empty switch or Select, an array of a static class (the
		/// searchers asked for element kinds the parsed tree doesn't report, Visual Basic's Yield was no yield in it, and
		/// these statements had no name range, so their issues were dropped); a local of a static class, an empty
		/// handler hooked with +=, and Can initialize conditionally not where the if's condition reads the local (the
		/// scope's reference mapping is of the project's lite tree, so the parsed tree's element found none there).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsStatementErrors()
		{
			string solution = WriteIssuesSolution(
				"A/Finally.cs", "class Log\n{\n  void Write()\n  {\n    try\n    {\n      Write();\n    }\n    finally\n    {\n      return;\n    }\n  }\n}\n",
				"A/Yields.cs", "using System.Collections.Generic;\nclass Items\n{\n  IEnumerable<int> Caught()\n  {\n    try\n    {\n      Caught();\n    }\n    catch\n    {\n      yield return 1;\n    }\n  }\n  IEnumerable<int> Finished()\n  {\n    try\n    {\n      Finished();\n    }\n    finally\n    {\n      yield return 1;\n    }\n  }\n}\n",
				"A/TryCatch.cs", "using System.Collections.Generic;\nclass Items\n{\n  IEnumerable<int> Tried()\n  {\n    try\n    {\n      yield return 1;\n    }\n    catch\n    {\n      Tried();\n    }\n  }\n}\n",
				"A/Switch.cs", "class Picker\n{\n  void Pick(int x)\n  {\n    switch (x)\n    {\n    }\n  }\n}\n",
				"A/Static.cs", "static class Tools\n{\n}\nclass User\n{\n  object Make()\n  {\n    Tools tools = null;\n    return new Tools[3];\n  }\n}\n",
				"A/Handler.cs", "using System;\nclass Button\n{\n  event EventHandler Clicked;\n  public Button()\n  {\n    Clicked += OnClicked;\n  }\n  private void OnClicked(object sender, EventArgs e)\n  {\n  }\n}\n",
				"A/Initialize.cs", "class Limit\n{\n  int Clip(bool c)\n  {\n    int x = 1;\n    if (x > 0)\n      x = 2;\n    return x;\n  }\n}\n",
				"B/Finally.vb", "Class Log\n  Sub Write()\n    Try\n      Write()\n    Finally\n      Return\n    End Try\n  End Sub\nEnd Class\n",
				"B/Yields.vb", "Class Items\n  Iterator Function Caught() As System.Collections.Generic.IEnumerable(Of Integer)\n    Try\n      Caught()\n    Catch\n      Yield 1\n    End Try\n  End Function\n  Iterator Function Finished() As System.Collections.Generic.IEnumerable(Of Integer)\n    Try\n      Finished()\n    Finally\n      Yield 1\n    End Try\n  End Function\nEnd Class\n",
				"B/TryCatch.vb", "Class Items\n  Iterator Function Tried() As System.Collections.Generic.IEnumerable(Of Integer)\n    Try\n      Yield 1\n    Catch\n      Tried()\n    End Try\n  End Function\nEnd Class\n",
				"B/Switch.vb", "Class Picker\n  Sub Pick(ByVal x As Integer)\n    Select Case x\n    End Select\n  End Sub\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			foreach (string file in new[] { "A/Finally.cs", "B/Finally.vb" })
				Assert.Contains("Control cannot leave the body of a finally clause", IssuesOf(file));
			foreach (string file in new[] { "A/Yields.cs", "B/Yields.vb" })
			{
				Assert.Contains("Cannot yield in the body of a catch clause", IssuesOf(file));
				Assert.Contains("Cannot yield in the body of a finally clause", IssuesOf(file));
			}
			Assert.Contains("Cannot yield in the body of a try block with a catch clause", IssuesOf("A/TryCatch.cs"));
			Assert.DoesNotContain("Cannot yield in the body of a try block with a catch clause", IssuesOf("B/TryCatch.vb"));
			foreach (string file in new[] { "A/Switch.cs", "B/Switch.vb" })
				Assert.Contains("Empty switch statement", IssuesOf(file));

			Assert.Contains("Array elements cannot be of static type", IssuesOf("A/Static.cs"));
			Assert.Contains("Cannot declare variable of static type", IssuesOf("A/Static.cs"));
			Assert.Contains("Empty event handler", IssuesOf("A/Handler.cs"));
			Assert.DoesNotContain("Can initialize conditionally", IssuesOf("A/Initialize.cs"));
		}
	}
}
