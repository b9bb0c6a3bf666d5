using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings that write into a Visual Basic code-behind, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Move to Code-behind on a Visual Basic page writes the script's members into the code-behind class after its
		/// Inherits statement (a Visual Basic class's body starts after its Inherits and Implements statements; they stood
		/// before it, which doesn't compile).
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_InVisualBasic_WritesTheMembersAfterInherits()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Reference Include=\"System.Web\">\n      <HintPath>"
				+ typeof(object).Assembly.Location.Replace("mscorlib.dll", "System.Web.dll") + "</HintPath>\n    </Reference>\n  </ItemGroup>\n  <ItemGroup>\n    <Content Include=\"Default.aspx\" />\n    <Compile Include=\"Default.aspx.vb\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(_Home, "A", "Default.aspx"), "<%@ Page Language=\"VB\" CodeFile=\"Default.aspx.vb\" Inherits=\"_Default\" %>\n<script runat=\"server\">\n    Sub Greet()\n        Title = \"Hi\"\n    End Sub\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n");
			File.WriteAllText(Path.Combine(_Home, "A", "Default.aspx.vb"), "Imports System\n\nPartial Class _Default\n    Inherits System.Web.UI.Page\nEnd Class\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/Default.aspx:3:10", "Move to Code-behind"), "Default.aspx.vb");

			Assert.Contains("Partial Class _Default\n    Inherits System.Web.UI.Page\n    Sub Greet()\n        Title = \"Hi\"\n    End Sub\n", text);
		}
	}
}
