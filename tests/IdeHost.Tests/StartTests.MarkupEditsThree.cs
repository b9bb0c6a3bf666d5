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

		/// <summary>
		/// Rename Style of a class that a selector names after an id (div#main .box) links the class in that selector and in
		/// the page's class attribute, not the id: the selector's name range was its first class or id part, and the page's
		/// id attribute, which the selector's references hold, was linked whole.
		/// </summary>
		[Fact]
		public void RenameStyle_LinksTheClassOfASelectorThatNamesAnIdFirst()
		{
			string solution = WriteStyledWebSolution();
			File.WriteAllText(Path.Combine(_Home, "W", "Site.css"), ".box:hover,\ndiv#main .box\n{\n\tmargin: 0;\n}\n");
			File.WriteAllText(Path.Combine(_Home, "W", "Default.html"), "<html>\n<head><link href=\"Site.css\" rel=\"stylesheet\" type=\"text/css\" /></head>\n<body>\n<div id=\"main\" class=\"box big\">A</div>\n</body>\n</html>\n");

			Assert.Contains("\n.wide:hover,\ndiv#main .wide\n{\n", Run(solution, "SmartTagExecute", "W/Site.css:1:3", "Rename Style (in project files),Universal", "wide").Replace("\r\n", "\n"));
			Assert.Contains("\n<div id=\"main\" class=\"wide big\">A</div>\n", Run(solution, "SmartTagExecute", "W/Default.html:4:24", "Rename Style (in project files),Universal", "wide").Replace("\r\n", "\n"));
		}
	}
}
