using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Move to Code-behind on pages whose code-behind file the project doesn't hold, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Move to Code-behind on a page with no code-behind attribute, whose code-behind file stands next to it on disk but
		/// not in the project, leaves the script in the page: the existing file is linked, not written, so the script's code
		/// goes nowhere else.
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_KeepsTheScriptWhenTheCodeBehindFileIsOutsideTheProject()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" Inherits=\"Default\" %>\n<script runat=\"server\">\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n");
			File.WriteAllText(Path.Combine(_Home, "A", "Default.aspx.cs"), "public partial class Default : System.Web.UI.Page\n{\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:3:10", "Move to Code-behind");

			Assert.Contains("<script runat=\"server\">\n    void Greet()\n", TextOf(output, "Default.aspx"));
		}

		/// <summary>
		/// Move to Code-behind on a page whose directive names a code-behind file that doesn't exist creates the page's
		/// code-behind file and names that one in the directive.
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_NamesTheCreatedFileInPlaceOfAMissingOne()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" CodeFile=\"Old.aspx.cs\" Inherits=\"Default\" %>\n<script runat=\"server\">\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:3:10", "Move to Code-behind");

			Assert.Contains("CodeFile=\"Default.aspx.cs\"", TextOf(output, "Default.aspx"));
			Assert.True(File.Exists(Path.Combine(_Home, "A", "Default.aspx.cs")));
		}
	}
}
