using System.Collections.Generic;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// The Code Issues window, solution-wide with a C# file open, lists the hints whose refactoring applies and the
		/// smells where their rules hold, and not the close cases:
		/// - ForEach Action can be called on a foreach over a List whose body runs to its end; not where a break nested in an
		///   if leaves the loop (the break was looked for among the loop's direct children only), nor in Visual Basic where
		///   the body is more than one call (the searcher asked for a kind no parsed foreach reports, the rule read the
		///   active document's language, not the file's).
		/// - Initializer can be used on a new object whose fields are then assigned (its declarations and assignments were
		///   asked for under kinds no parsed element reports); Lambda parameter has redundant type specification on a
		///   Visual Basic Function lambda (its own kind).
		/// - Redundant base constructor call on : base() (the initializer had no name range), Redundant delegate creation on
		///   new EventHandler(M) (an object creation had no name range, and the scope's reference mapping, of another tree of
		///   the file, left the delegate unresolved), not where the parameter is a System.Delegate.
		/// - Environment.NewLine can be used on "\r\n" in C# and not on Visual Basic's "\r\n", which is no line break (the
		///   literal's value was compared with the escaped text).
		/// - Property can be auto-implemented on a Visual Basic property whose field has an initializer, and on a C#
		///   property with a private setter but not a Visual Basic one; String.Format can be used not on a Visual Basic
		///   sum of two Integers and a string (each read the active document's language).
		/// - Complex member on the open file's deeply nested method (the project's disk file was walked, which has no
		///   nodes of its own); Member is not implemented on a method that only throws NotImplementedException, in C#
		///   and Visual Basic (the exception's type was read from the reference mapping alone).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsRefactoringHintsAndSmellsWhereTheirRulesHold()
		{
			string complex = "using System;\nclass Complex\n{\n  void Run(int a)\n  {\n";
			for (int i = 0; i < 6; i++)
				complex += "    if (a > " + i + ")\n    {\n      Console.WriteLine(a + 0);\n      Console.WriteLine(a + 1);\n      Console.WriteLine(a + 2);\n      Console.WriteLine(a + 3);\n";
			complex += new string('}', 6) + "\n  }\n}\n";
			const string vbList = "Imports System\nImports System.Collections.Generic\nPublic Class ";
			string solution = WriteIssuesSolution(
				"A/ForEachAction.cs", "using System;\nusing System.Collections.Generic;\nclass ForEachAction\n{\n  void Show(List<int> items)\n  {\n    foreach (int item in items)\n      Console.WriteLine(item);\n  }\n}\n",
				"A/ForEachBreak.cs", "using System;\nusing System.Collections.Generic;\nclass ForEachBreak\n{\n  void Show(List<int> items)\n  {\n    foreach (int item in items)\n    {\n      if (item > 2)\n        break;\n      Console.WriteLine(item);\n    }\n  }\n}\n",
				"B/VForEachAction.vb", vbList + "VForEachAction\n    Sub Show(ByVal items As List(Of Integer))\n        For Each item As Integer In items\n            Console.WriteLine(item)\n        Next\n    End Sub\nEnd Class\n",
				"B/VForEachTwo.vb", vbList + "VForEachTwo\n    Sub Show(ByVal items As List(Of Integer))\n        For Each item As Integer In items\n            Console.WriteLine(item)\n            Console.WriteLine(item + 1)\n        Next\n    End Sub\nEnd Class\n",
				"A/Initializer.cs", "class Point { public int X; public int Y; }\nclass Initializer\n{\n  Point Make()\n  {\n    Point p = new Point();\n    p.X = 1;\n    p.Y = 2;\n    return p;\n  }\n}\n",
				"A/InitializerNo.cs", "class InitializerNo\n{\n  Point Make()\n  {\n    Point p = new Point { X = 1, Y = 2 };\n    return p;\n  }\n}\n",
				"B/VLambdaType.vb", "Imports System\nPublic Class VLambdaType\n    Function Run() As Integer\n        Dim twice As Func(Of Integer, Integer) = Function(x As Integer) x * 2\n        Return twice(2)\n    End Function\nEnd Class\n",
				"A/BaseCall.cs", "class BaseCall : Point\n{\n  public BaseCall() : base()\n  {\n    X = 1;\n  }\n}\n",
				"A/DelegateCreation.cs", "using System;\nclass DelegateCreation\n{\n  event EventHandler Changed;\n  void OnChanged(object sender, EventArgs e) { Console.WriteLine(sender); }\n  public void Hook()\n  {\n    Changed += new EventHandler(OnChanged);\n  }\n}\n",
				"A/DelegateParam.cs", "using System;\nclass DelegateParam\n{\n  void OnChanged(object sender, EventArgs e) { Console.WriteLine(sender); }\n  void Keep(Delegate handler) { Console.WriteLine(handler); }\n  public void Hook()\n  {\n    Keep(new EventHandler(OnChanged));\n  }\n}\n",
				"A/NewLine.cs", "class NewLine\n{\n  string Text()\n  {\n    return \"a\" + \"\\r\\n\";\n  }\n}\n",
				"B/VNewLine.vb", "Public Class VNewLine\n    Function Text() As String\n        Return \"a\" & \"\\r\\n\"\n    End Function\nEnd Class\n",
				"B/VAutoPropInit.vb", "Public Class VAutoPropInit\n    Private _name As String = \"none\"\n    Public Property Name() As String\n        Get\n            Return _name\n        End Get\n        Set(ByVal value As String)\n            _name = value\n        End Set\n    End Property\nEnd Class\n",
				"A/PrivateSetter.cs", "class PrivateSetter\n{\n  private int size;\n  public int Size\n  {\n    get { return size; }\n    private set { size = value; }\n  }\n  public void Grow() { Size = size + 1; }\n}\n",
				"B/VPrivateSetter.vb", "Public Class VPrivateSetter\n    Private _size As Integer\n    Public Property Size() As Integer\n        Get\n            Return _size\n        End Get\n        Private Set(ByVal value As Integer)\n            _size = value\n        End Set\n    End Property\n    Public Sub Grow()\n        Size = _size + 1\n    End Sub\nEnd Class\n",
				"B/VConcatInts.vb", "Public Class VConcatInts\n    Function Text(ByVal a As Integer, ByVal b As Integer) As String\n        Return a + b + \" items\"\n    End Function\nEnd Class\n",
				"A/Complex.cs", complex,
				"A/Unimpl.cs", "using System;\nclass Unimpl\n{\n  public void Go()\n  {\n    throw new NotImplementedException();\n  }\n}\n",
				"B/VUnimpl.vb", "Imports System\nPublic Class VUnimpl\n    Public Sub Go()\n        Throw New NotImplementedException()\n    End Sub\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues", "A/Complex.cs:1:1");

			foreach (KeyValuePair<string, string> listed in new Dictionary<string, string> {
				{ "A/ForEachAction.cs", "ForEach Action can be called" }, { "B/VForEachAction.vb", "ForEach Action can be called" },
				{ "A/Initializer.cs", "Initializer can be used" }, { "B/VLambdaType.vb", "Lambda parameter has redundant type specification" },
				{ "A/BaseCall.cs", "Redundant base constructor call" }, { "A/DelegateCreation.cs", "Redundant delegate creation" },
				{ "A/NewLine.cs", "Environment.NewLine can be used" }, { "B/VAutoPropInit.vb", "Property can be auto-implemented" },
				{ "A/PrivateSetter.cs", "Property can be auto-implemented" }, { "A/Complex.cs", "Complex member" },
				{ "A/Unimpl.cs", "Member is not implemented" }, { "B/VUnimpl.vb", "Member is not implemented" } })
				Assert.Contains(listed.Value, IssuesOf(listed.Key));
			foreach (KeyValuePair<string, string> notListed in new Dictionary<string, string> {
				{ "A/ForEachBreak.cs", "ForEach Action can be called" }, { "B/VForEachTwo.vb", "ForEach Action can be called" },
				{ "A/InitializerNo.cs", "Initializer can be used" }, { "A/DelegateParam.cs", "Redundant delegate creation" },
				{ "B/VNewLine.vb", "Environment.NewLine can be used" }, { "B/VPrivateSetter.vb", "Property can be auto-implemented" },
				{ "B/VConcatInts.vb", "String.Format can be used" } })
				Assert.DoesNotContain(notListed.Value, IssuesOf(notListed.Key));
		}
	}
}
