using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings on Visual Basic pages and on compound style selectors, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Move to Code-behind on a Visual Basic page's script, which names no language of its own, writes a Visual Basic
		/// code-behind: the script's code is in the page's language (it was read as C#, and the new file was C#).
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_WritesAVisualBasicPagesScriptInAVisualBasicCodeBehind()
		{
			string solution = WriteSystemWebSolution(
				"Home.aspx", "<%@ Page Language=\"VB\" Inherits=\"Home\" %>\n<script runat=\"server\">\n    Sub Greet()\n        Title = \"Hi\"\n    End Sub\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/Home.aspx:3:10", "Move to Code-behind"), "Home.aspx.vb");

			Assert.Contains("Imports System.Web.UI.WebControls.WebParts\n\nNamespace A\n    Public Partial Class Home\n        Inherits System.Web.UI.Page\n\n        Sub Greet()\n            Title = \"Hi\"\n        End Sub\n", text);
		}
	}
}
