using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Extract UserControl on a page in a folder of the web project, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Extract UserControl on a page in a folder of the project creates the control in that folder, and the page's
		/// Register directive names it there from the application root.
		/// </summary>
		[Fact]
		public void ExtractUserControl_OnAPageInAFolder_RegistersTheControlInThatFolder()
		{
			string solution = WriteSystemWebSolution("Admin/Default.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n</form>\n</body>\n</html>\n");

			string output = Run(solution, "SmartTagExecute", "A/Admin/Default.aspx:5:3", "Extract UserControl");

			Assert.Contains("<%@ Register TagPrefix=\"user\" TagName=\"WebUserControl0\" Src=\"~/Admin/WebUserControl0.ascx\" %>", output);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(_Home, "A", "Admin", "WebUserControl0.ascx")));
		}
	}
}
