using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// From the start, the Code Issues window lists "Partial class has only a single part" on a partial class of one
		/// part and not on one whose parts stand in two files, in C# and Visual Basic (the parsed type knows only its own
		/// file: the project's symbol for it joins the parts); and Visual Basic's "Unused setter" on a property that nothing
		/// assigns, not on one that a Sub assigns (the Visual Basic parser marked no assignment's target as written to).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsSinglePartialTypesAndUnusedSetters()
		{
			string solution = WriteIssuesSolution(
				"A/Lone.cs", "partial class Lone\n{\n  public int A;\n}\n",
				"A/Part1.cs", "partial class Parts\n{\n  public int A;\n}\n",
				"A/Part2.cs", "partial class Parts\n{\n  public int B;\n}\n",
				"B/Lone.vb", "Partial Class Lone\n  Public A As Integer\nEnd Class\n",
				"B/Part1.vb", "Partial Class Parts\n  Public A As Integer\nEnd Class\n",
				"B/Part2.vb", "Partial Class Parts\n  Public B As Integer\nEnd Class\n",
				"B/Unassigned.vb", "Public Class Unassigned\n  Private _count As Integer\n  Public Property Count As Integer\n    Get\n      Return _count\n    End Get\n    Set(ByVal value As Integer)\n      _count = value\n    End Set\n  End Property\n  Public Function Read() As Integer\n    Return Count\n  End Function\nEnd Class\n",
				"B/Assigned.vb", "Public Class Assigned\n  Private _count As Integer\n  Public Property Count As Integer\n    Get\n      Return _count\n    End Get\n    Set(ByVal value As Integer)\n      _count = value\n    End Set\n  End Property\n  Public Sub Reset()\n    Count = 0\n  End Sub\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			foreach (string file in new[] { "A/Lone.cs", "B/Lone.vb" })
				Assert.Contains("Partial class has only a single part", IssuesOf(file));
			foreach (string file in new[] { "A/Part1.cs", "A/Part2.cs", "B/Part1.vb", "B/Part2.vb" })
				Assert.DoesNotContain("Partial class has only a single part", IssuesOf(file));

			Assert.Contains("Unused setter", IssuesOf("B/Unassigned.vb"));
			Assert.DoesNotContain("Unused setter", IssuesOf("B/Assigned.vb"));
		}
	}
}
