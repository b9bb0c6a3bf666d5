using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings that write into a web project's folders and new files, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Move Syle Attributes to Theme finds the page's theme among the project's folder items (App_Themes, whose items
		/// hold the folder Blue, whose items hold its files) and writes the control's themeable attributes as a common skin
		/// in a new skin file of that folder; the page's control keeps the others. With a skin file already in the folder (no
		/// view has it open, its entries are read from its parsed tree), "Use existing common skin" writes them into its
		/// entry of the control.
		/// </summary>
		[Fact]
		public void MoveStyleAttributesToTheme_WritesANewSkinInTheThemesFolder()
		{
			string solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Button ID=\"Button1\" runat=\"server\" ForeColor=\"Red\" Text=\"B\"></asp:Button>\n</form>\n</body>\n</html>\n",
				"App_Themes/Blue/Site.css", "body { }\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:5:3", "Move Syle Attributes to Theme,NewCommonSkin").Replace("\r\n", "\n");

			Assert.Contains("\n<asp:Button ID=\"Button1\" runat=\"server\" Text=\"B\"></asp:Button>\n</form>", output);
			Assert.Contains("Text of " + Path.Combine(_Home, "A", "App_Themes", "Blue", "Button.skin") + ":\n<asp:Button runat=\"server\" ForeColor=\"Red\"></asp:Button>\n", output);

			solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Button ID=\"Button1\" runat=\"server\" ForeColor=\"Red\" Text=\"B\"></asp:Button>\n</form>\n</body>\n</html>\n",
				"App_Themes/Blue/Site.skin", "<asp:Button runat=\"server\" Font-Bold=\"True\" />\n");

			output = Run(solution, "SmartTagExecute", "A/Default.aspx:5:3", "Move Syle Attributes to Theme,ExistingCommonSkin").Replace("\r\n", "\n");

			Assert.Contains("\n<asp:Button ID=\"Button1\" runat=\"server\" Text=\"B\"></asp:Button>\n</form>", output);
			Assert.Contains("Text of " + Path.Combine(_Home, "A", "App_Themes", "Blue", "Site.skin") + ":\n<asp:Button runat=\"server\" Font-Bold=\"True\" ForeColor=\"Red\" />\n", output);
		}

		/// <summary>
		/// Extract UserControl writes the new .ascx with its Control directive, the page's Register directives it copies and
		/// the markup each on a line of its own: the element builder wrote the top-level elements of a markup generator one
		/// after another.
		/// </summary>
		[Fact]
		public void ExtractUserControl_WritesTheDirectivesAndTheMarkupOnLinesOfTheirOwn()
		{
			string solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" CodeBehind=\"Default.aspx.cs\" Inherits=\"W.Default\" %>\n<%@ Register TagPrefix=\"uc\" TagName=\"Box\" Src=\"~/Box.ascx\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n</form>\n</body>\n</html>\n",
				"Default.aspx.cs", "namespace W\n{\n    public partial class Default : System.Web.UI.Page\n    {\n    }\n}\n");

			Run(solution, "SmartTagExecute", "A/Default.aspx:6:3", "Extract UserControl");

			Assert.Equal("<%@ Control Language=\"C#\" AutoEventWireUp=\"true\" CodeBehind=\"WebUserControl0.ascx.cs\" Inherits=\"WebUserControl0\" %>\n<%@ Register TagPrefix=\"uc\" TagName=\"Box\" Src=\"~/Box.ascx\" %>\n<asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>",
				File.ReadAllText(Path.Combine(_Home, "A", "WebUserControl0.ascx")).Replace("\r\n", "\n"));
		}
	}
}
