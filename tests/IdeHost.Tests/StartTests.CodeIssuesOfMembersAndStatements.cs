using System.Collections.Generic;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// The checks that ask whether a member uses its instance, or whether a field is assigned outside its
		/// constructors, read the references of the solution-wide check's resolved scope. That scope was resolved over
		/// the project's lite snapshot while the checks walk the file's parsed tree (and a reference search dropped the
		/// parsed copy the resolve had walked), so no reference was found ("Redundant this qualifier" was missed on
		/// `this.size`): a method or property using a field was "Member can be static" and its field "Field can be
		/// read-only"; in Visual Basic a field whose full name lacks the project's root namespace in the parsed tree
		/// matched none of its references ("Unused variable"), and a call gave "Undeclared element". A static class's
		/// parameters, locals and accessors are no members of it ("Cannot declare instance member in a static class"), and
		/// an accessor that takes its property's visibility no protected member of its own.
		/// A field with an initializer that nothing assigns is read-only too (the check asked for fields and variables,
		/// not the kind of an initialized one).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_MembersUsingTheirInstanceAndStaticClasses()
		{
			string solution = WriteIssuesSolution(
				"A/Counter.cs", "class Counter\n{\n    private int count;\n    public int Next(int s)\n    {\n        count = count + s;\n        return count;\n    }\n}\n",
				"A/Named.cs", "class Named\n{\n    private string name;\n    public string Name\n    {\n        get { return name; }\n        set { name = value; }\n    }\n}\n",
				"A/Doubler.cs", "class Doubler\n{\n    public int Twice(int a)\n    {\n        return a * 2;\n    }\n}\n",
				"A/Sized.cs", "class Sized\n{\n    private int size;\n    public Sized(int s)\n    {\n        size = s;\n    }\n    public int Size()\n    {\n        return this.size;\n    }\n}\n",
				"A/Maths.cs", "public static class Maths\n{\n    static int calls;\n    public static int Twice(int a)\n    {\n        int b = a * 2;\n        return b + a;\n    }\n    public static int Calls\n    {\n        get { return calls; }\n    }\n}\n",
				"A/Mixed.cs", "public static class Mixed\n{\n    public static int Twice(int a)\n    {\n        return a * 2;\n    }\n    public int Thrice(int a)\n    {\n        return a * 3;\n    }\n}\n",
				"A/Guarded.cs", "public static class Guarded\n{\n    protected static int Count\n    {\n        get { return 1; }\n    }\n}\n",
				"A/Sealed.cs", "public sealed class Sealed\n{\n    protected int Count\n    {\n        get { return 1; }\n        set { }\n    }\n    public int Size { get; protected set; }\n}\n",
				"B/Calc.vb", "Public Class Calc\n    Public Function Add(ByVal n As Integer) As Integer\n        Return n + 1\n    End Function\n    Public Sub Load()\n        Add(1)\n    End Sub\nEnd Class\n",
				"B/Total.vb", "Public Class Total\n    Private total As Integer\n    Public Function Add(ByVal n As Integer) As Integer\n        Return n + total\n    End Function\n    Public Sub Load()\n        total = 0\n        Add(1)\n    End Sub\nEnd Class\n",
				"A/Listed.cs", "using System.Collections.Generic;\nclass Listed\n{\n    private List<int> items = new List<int>();\n    public int Count()\n    {\n        return items.Count;\n    }\n}\n",
				"B/Limit.vb", "Public Class Limit\n    Private max As Integer\n    Public Sub New(ByVal m As Integer)\n        max = m\n    End Sub\n    Public Function Over(ByVal n As Integer) As Boolean\n        Return n > Me.max\n    End Function\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			foreach (string file in new[] { "A/Counter.cs", "A/Named.cs", "B/Total.vb" })
			{
				Assert.DoesNotContain("Member can be static", IssuesOf(file));
				Assert.DoesNotContain("Field can be read-only", IssuesOf(file));
				Assert.DoesNotContain("Unused variable", IssuesOf(file));
			}
			Assert.Contains("Member can be static", IssuesOf("A/Doubler.cs"));
			foreach (string file in new[] { "A/Sized.cs", "B/Limit.vb", "A/Listed.cs" })
			{
				Assert.Contains("Field can be read-only", IssuesOf(file));
				Assert.DoesNotContain("Member can be static", IssuesOf(file));
			}
			Assert.Contains("Redundant this qualifier", IssuesOf("A/Sized.cs"));
			Assert.Contains("Redundant this qualifier", IssuesOf("B/Limit.vb"));
			Assert.DoesNotContain("Cannot declare instance member in a static class", IssuesOf("A/Maths.cs"));
			Assert.Single(IssuesOf("A/Mixed.cs"), "Cannot declare instance member in a static class");
			Assert.Single(IssuesOf("A/Guarded.cs"), "Static class cannot contain protected member");
			Assert.Equal(2, IssuesOf("A/Sealed.cs").FindAll(issue => issue == "Protected member in sealed type will be private").Count);
			List<string> calc = IssuesOf("B/Calc.vb");
			Assert.DoesNotContain("Undeclared element", calc);
			Assert.Single(calc, "Member can be static");
		}

		/// <summary>
		/// The statement checks of C# and Visual Basic: a catch that only rethrows its exception, an empty else, a try with
		/// neither catch nor finally, and a local declared and then assigned. Their searchers name the kinds ThrowStatement,
		/// TryStatement, AssignmentStatement and IdentifierReferenceExpression, which no parsed element gave, and the issues
		/// stand at the statement's keyword, which was no name range (an issue of an empty range is dropped); a C# try alone
		/// got the parser's missing finally as an empty one. An if/else-if chain that tests one value can be a switch
		/// ("Case statement can be used"; one that tests two values can't): its provider was not registered, its searcher
		/// named the kind IfStatement, which no parsed if gave, and the content engine answered no for every chain.
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_StatementIssues()
		{
			string solution = WriteIssuesSolution(
				"A/Rethrow.cs", "using System;\nclass Rethrow\n{\n    void Run() { Console.WriteLine(); }\n    public void Bad()\n    {\n        try { Run(); }\n        catch (Exception e) { throw e; }\n    }\n    public void Good()\n    {\n        try { Run(); }\n        catch (Exception e) { Console.WriteLine(e.Message); throw; }\n    }\n}\n",
				"A/EmptyElse.cs", "class EmptyElse\n{\n    public int Bad(int a)\n    {\n        if (a > 0)\n        {\n            a = 1;\n        }\n        else\n        {\n        }\n        return a;\n    }\n}\n",
				"A/FullElse.cs", "class FullElse\n{\n    public int Good(int a, int b)\n    {\n        if (a > 0)\n        {\n            a = 1;\n        }\n        else\n        {\n            b = 2;\n        }\n        return a + b;\n    }\n}\n",
				"A/TryAlone.cs", "using System;\nclass TryAlone\n{\n    public void Bad()\n    {\n        try { Console.WriteLine(); }\n    }\n}\n",
				"A/Combine.cs", "class Combine\n{\n    public int Bad(int a)\n    {\n        int b;\n        b = a + 1;\n        return b * b;\n    }\n}\n",
				"A/Conditional.cs", "class Conditional\n{\n    public int Good(int a)\n    {\n        int b = 0;\n        if (a > 0)\n            b = a + 1;\n        return b * b;\n    }\n}\n",
				"B/Rethrow.vb", "Imports System\nPublic Class Rethrow\n    Public Sub Bad()\n        Try\n            Console.WriteLine()\n        Catch e As Exception\n            Throw e\n        End Try\n    End Sub\nEnd Class\n",
				"B/EmptyElse.vb", "Public Class EmptyElse\n    Public Function Bad(ByVal a As Integer) As Integer\n        If a > 0 Then\n            a = 1\n        Else\n        End If\n        Return a\n    End Function\nEnd Class\n",
				"B/TryAlone.vb", "Imports System\nPublic Class TryAlone\n    Public Sub Bad()\n        Try\n            Console.WriteLine()\n        End Try\n    End Sub\nEnd Class\n",
				"B/Combine.vb", "Public Class Combine\n    Public Function Bad(ByVal a As Integer) As Integer\n        Dim b As Integer\n        b = a + 1\n        Return b * b\n    End Function\nEnd Class\n",
				"A/Grade.cs", "class Grade\n{\n    public int Of(int n)\n    {\n        if (n == 1)\n            return 10;\n        else if (n == 2)\n            return 20;\n        else\n            return 0;\n    }\n}\n",
				"A/Marks.cs", "class Marks\n{\n    public int Of(int n, int m)\n    {\n        if (n == 1)\n            return 10;\n        else if (m == 2)\n            return 20;\n        else\n            return 0;\n    }\n}\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			Assert.Single(IssuesOf("A/Rethrow.cs"), "Catch blocks that simply re-throw the same exception");
			Assert.Contains("Catch blocks that simply re-throw the same exception", IssuesOf("B/Rethrow.vb"));
			foreach (string file in new[] { "A/EmptyElse.cs", "B/EmptyElse.vb" })
				Assert.Contains("Redundant else statement", IssuesOf(file));
			Assert.DoesNotContain("Redundant else statement", IssuesOf("A/FullElse.cs"));
			foreach (string file in new[] { "A/TryAlone.cs", "B/TryAlone.vb" })
			{
				Assert.Contains("Try statement without catch or finally", IssuesOf(file));
				Assert.DoesNotContain("Empty finally block", IssuesOf(file));
			}
			foreach (string file in new[] { "A/Combine.cs", "B/Combine.vb" })
				Assert.Contains("Can combine initialization with declaration", IssuesOf(file));
			Assert.DoesNotContain("Can combine initialization with declaration", IssuesOf("A/Conditional.cs"));
			Assert.Contains("Case statement can be used", IssuesOf("A/Grade.cs"));
			Assert.DoesNotContain("Case statement can be used", IssuesOf("A/Marks.cs"));
		}
	}
}
