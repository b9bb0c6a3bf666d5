using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's Move Syle Attributes to Theme into an existing skin of a control with inner properties, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// "Use existing common skin" on a control whose inner property element the skin's entry holds too keeps the skin's
		/// own attributes of that element and adds the control's.
		/// </summary>
		[Fact]
		public void MoveStyleAttributesToTheme_MergesAnInnerPropertyIntoTheSkinsOwn()
		{
			string solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:GridView ID=\"GridView1\" runat=\"server\"><HeaderStyle BackColor=\"Red\" /></asp:GridView>\n</form>\n</body>\n</html>\n",
				"App_Themes/Blue/Site.skin", "<asp:GridView runat=\"server\"><HeaderStyle ForeColor=\"Blue\" /></asp:GridView>\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:5:3", "Move Syle Attributes to Theme,ExistingCommonSkin").Replace("\r\n", "\n");

			Assert.Contains("<HeaderStyle ForeColor=\"Blue\" BackColor=\"Red\" />", output);
		}
	}
}
