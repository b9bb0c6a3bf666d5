using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings and 003's code providers from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Move to Code-behind through the target picker above the code-behind class's first member: the script's members
		/// follow the class's brace and a blank line separates them from that member.
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_AboveAMemberSeparatesTheScriptsMembersFromIt()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" CodeFile=\"Default.aspx.cs\" Inherits=\"Default\" %>\n<script runat=\"server\">\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n</script>\n<html>\n<body>\n</body>\n</html>\n",
				"Default.aspx.cs", "using System;\n\npublic partial class Default : System.Web.UI.Page\n{\n    void Load()\n    {\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Move to Code-behind", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/Default.aspx:3:10", "Ctrl+Shift+Q, Enter");

			Assert.Contains("{\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n\n    void Load()\n", TextOf(output, "Default.aspx.cs"));
		}

		/// <summary>
		/// 003's Reverse For Loop keeps the braces of a loop whose body is one statement: the reversed loop, built anew,
		/// took the body's nodes but not its braces, and the generator writes a lone statement without them.
		/// </summary>
		[Fact]
		public void ReverseForLoop_KeepsTheBracesOfAOneStatementBody()
		{
			string text = RunOnFile("Loop.cs", "class C\n{\n    void F()\n    {\n        for (int i = 0; i < 10; i++)\n        {\n            System.Console.WriteLine(i);\n        }\n    }\n}\n",
				"SmartTagExecute", "5:10", "Reverse For Loop");

			Assert.Contains("        for (int i = 9; i >= 0; i--)\n        {\n            System.Console.WriteLine(i);\n        }\n", text);
		}

		/// <summary>
		/// 003's Convert to Function on a value returned from a documented void method adds a returns tag to its doc comment:
		/// the C# generator wrote a doc comment's element only within a comment, and threw on the tag on its own.
		/// </summary>
		[Fact]
		public void ConvertToFunction_AddsAReturnsTagToTheDocComment()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n    /// <summary>\n    /// Writes two.\n    /// </summary>\n    private void Two()\n    {\n        return 2;\n    }\n}\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/P.cs:8:10", "Convert to Function"), "P.cs");

			Assert.Contains("    /// </summary>\n    /// <returns></returns>\n    private int Two()\n", text);
		}

		/// <summary>
		/// 003's Convert to auto-implemented property in Visual Basic writes the property without accessors: the Visual
		/// Basic generator wrote an auto-implemented property's accessors, empty, as an expanded property.
		/// </summary>
		[Fact]
		public void ConvertToAutoImplementedProperty_InVisualBasic_WritesNoAccessors()
		{
			string text = RunOnFile("P.vb", "Public Class D\n    Public Property Y As Integer\n        Get\n            Throw New System.NotImplementedException()\n        End Get\n        Set(ByVal value As Integer)\n        End Set\n    End Property\nEnd Class\n",
				"SmartTagExecute", "2:21", "Convert to auto-implemented property");

			Assert.Contains("Public Class D\n    Public Property Y As Integer\nEnd Class", text);
		}
	}
}
