using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// From the start, the Code Issues window lists the compiler errors of C# and Visual Basic declarations, and not
		/// their close cases: this/Me and base/MyBase in a static member (the parsed reference had no name range, so the
		/// issue at it was dropped); a Visual Basic method with the Extension attribute whose first parameter is a
		/// ParamArray, or that stands in a class, not a module (the method was no extension method in the parsed tree); a
		/// Visual Basic class that implements a class and names no base class (only types with a base class were checked);
		/// a Visual Basic partial method in a class not marked Partial, which Visual Basic allows (it was listed); and a new
		/// object of an abstract class, an interface or a static class, not of a class (the searchers asked for an element
		/// kind that no parsed object creation reports).
		/// </summary>
		[Fact]
		public void CodeIssuesWindow_ListsStaticMemberExtensionAndInterfaceErrors()
		{
			string solution = WriteIssuesSolution(
				"A/Static.cs", "class Counter\n{\n  static int Hash()\n  {\n    return this.GetHashCode();\n  }\n  static string Text()\n  {\n    return base.ToString();\n  }\n}\n",
				"A/Instance.cs", "class Instance\n{\n  int Hash()\n  {\n    return this.GetHashCode();\n  }\n  string Text()\n  {\n    return base.ToString();\n  }\n}\n",
				"B/Static.vb", "Class Counter\n  Shared Function Hash() As Integer\n    Return Me.GetHashCode()\n  End Function\n  Shared Function Text() As String\n    Return MyBase.ToString()\n  End Function\nEnd Class\n",
				"B/Instance.vb", "Class Instance\n  Function Hash() As Integer\n    Return Me.GetHashCode()\n  End Function\n  Function Text() As String\n    Return MyBase.ToString()\n  End Function\nEnd Class\n",
				"B/Extensions.vb", "Imports System.Runtime.CompilerServices\nModule Extensions\n  <Extension()>\n  Public Sub Sum(ParamArray values() As Integer)\n  End Sub\nEnd Module\nClass Helpers\n  <Extension()>\n  Public Shared Sub Twice(value As Integer)\n  End Sub\nEnd Class\n",
				"B/Module.vb", "Imports System.Runtime.CompilerServices\nModule Numbers\n  <Extension()>\n  Public Sub Sum(values() As Integer)\n  End Sub\nEnd Module\n",
				"B/Implements.vb", "Class Shape\nEnd Class\nClass Square\n  Implements Shape\nEnd Class\n",
				"B/Disposable.vb", "Class Disposable\n  Implements System.IDisposable\n  Public Sub Dispose() Implements System.IDisposable.Dispose\n  End Sub\nEnd Class\n",
				"B/Partial.vb", "Class Settings\n  Partial Private Sub Changed()\n  End Sub\nEnd Class\n",
				"A/Abstract.cs", "abstract class Shape\n{\n}\nclass Maker\n{\n  object Make()\n  {\n    return new Shape();\n  }\n}\n",
				"A/Interface.cs", "interface IShape\n{\n}\nclass Maker2\n{\n  object Make()\n  {\n    return new IShape();\n  }\n}\n",
				"A/StaticClass.cs", "static class Tools\n{\n}\nclass Maker3\n{\n  object Make()\n  {\n    return new Tools();\n  }\n}\n",
				"A/Class.cs", "class Circle\n{\n}\nclass Maker4\n{\n  object Make()\n  {\n    return new Circle();\n  }\n}\n",
				"B/Abstract.vb", "MustInherit Class VShape\nEnd Class\nClass VMaker\n  Function Make() As Object\n    Return New VShape()\n  End Function\nEnd Class\n");

			Run(solution, "DevExpress|Tool Windows|Code Issues");

			foreach (string file in new[] { "A/Static.cs", "B/Static.vb" })
			{
				Assert.Contains("Keyword this/Me is not valid in a static member", IssuesOf(file));
				Assert.Contains("Keyword \"base\" is not valid in a static member", IssuesOf(file));
			}
			foreach (string file in new[] { "A/Instance.cs", "B/Instance.vb" })
			{
				Assert.DoesNotContain("Keyword this/Me is not valid in a static member", IssuesOf(file));
				Assert.DoesNotContain("Keyword \"base\" is not valid in a static member", IssuesOf(file));
			}

			Assert.Contains("Extension method cannot have a parameter array used with 'this' modifier", IssuesOf("B/Extensions.vb"));
			Assert.Contains("Extension method must be defined in a non-generic static class", IssuesOf("B/Extensions.vb"));
			Assert.DoesNotContain("Extension method cannot have a parameter array used with 'this' modifier", IssuesOf("B/Module.vb"));
			Assert.DoesNotContain("Extension method must be defined in a non-generic static class", IssuesOf("B/Module.vb"));

			Assert.Contains("Interface expected", IssuesOf("B/Implements.vb"));
			Assert.DoesNotContain("Interface expected", IssuesOf("B/Disposable.vb"));

			Assert.Contains("Partial method has only single part", IssuesOf("B/Partial.vb"));
			Assert.DoesNotContain("Partial method must be declared within a partial class or partial struct", IssuesOf("B/Partial.vb"));

			foreach (string file in new[] { "A/Abstract.cs", "B/Abstract.vb" })
				Assert.Contains("Cannot create an instance of abstract class", IssuesOf(file));
			Assert.Contains("Cannot create an instance of interface", IssuesOf("A/Interface.cs"));
			Assert.Contains("Cannot create an instance of static class", IssuesOf("A/StaticClass.cs"));
			foreach (string issue in new[] { "Cannot create an instance of abstract class", "Cannot create an instance of interface", "Cannot create an instance of static class" })
				Assert.DoesNotContain(issue, IssuesOf("A/Class.cs"));
		}
	}
}
