using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's code providers of Code_CreateAspEventHandler, Code_References and CR_CreateCode_All from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Event Handler with a Visual Basic code-behind writes the handler on lines of its own below the class's
		/// Inherits statement: an empty class's handler went in at its block's start, which in Visual Basic is the end of the
		/// class's header line.
		/// </summary>
		[Fact]
		public void DeclareEventHandler_InAVisualBasicCodeBehind_WritesTheHandlerBelowTheInheritsStatement()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"VB\" CodeBehind=\"Default.aspx.vb\" Inherits=\"A._Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Button ID=\"Button1\" runat=\"server\" OnClick=\"Button1_Click\" />\n</form>\n</body>\n</html>\n",
				"Default.aspx.vb", "Imports System\n\nNamespace A\n    Partial Public Class _Default\n        Inherits System.Web.UI.Page\n    End Class\nEnd Namespace\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/Default.aspx:5:55", "Declare Event Handler"), "Default.aspx.vb");

			Assert.Contains("    Partial Public Class _Default\n        Inherits System.Web.UI.Page\n        Private Sub Button1_Click(ByVal sender As Object, ByVal e As EventArgs)\n", text);
			Assert.Contains("        End Sub\n    End Class\nEnd Namespace\n", text);
		}
	}
}
