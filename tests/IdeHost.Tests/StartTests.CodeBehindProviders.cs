using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The providers of ASP.NET pages that read the page's code-behind, its other pages or its skin, files no view has open.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Writes a one-project web solution (project A, referencing System.Web by HintPath) with the files given as name and
		/// text, in pairs: a .cs file is compiled, any other is content. Gives the solution's path.
		/// </summary>
		string WriteSystemWebSolution(params string[] files)
		{
			string items = string.Empty;
			for (int i = 0; i < files.Length; i += 2)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_Home, "A", files[i])));
				File.WriteAllText(Path.Combine(_Home, "A", files[i]), files[i + 1]);
				items += "    <" + (files[i].EndsWith(".cs") ? "Compile" : "Content") + " Include=\"" + files[i].Replace('/', '\\') + "\" />\n";
			}
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Reference Include=\"System.Web\">\n      <HintPath>"
				+ typeof(object).Assembly.Location.Replace("mscorlib.dll", "System.Web.dll") + "</HintPath>\n    </Reference>\n  </ItemGroup>\n  <ItemGroup>\n" + items + "  </ItemGroup>\n</Project>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A\\A.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// Declare Event Handler on a control's event attribute writes the handler, typed by the event's delegate, in the
		/// code-behind class: the project's code-behind file (no view has it open) is searched in its parsed tree, not in its
		/// disk-file proxy, which holds no elements.
		/// </summary>
		[Fact]
		public void DeclareEventHandler_WritesTheHandlerInTheUnopenedCodeBehindClass()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" CodeBehind=\"Default.aspx.cs\" Inherits=\"A.Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Button ID=\"Button1\" runat=\"server\" OnClick=\"Button1_Click\" />\n</form>\n</body>\n</html>\n",
				"Default.aspx.cs", "using System;\n\nnamespace A\n{\n    public partial class Default : System.Web.UI.Page\n    {\n    }\n}\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/Default.aspx:5:55", "Declare Event Handler"), "Default.aspx.cs");

			Assert.Contains("    public partial class Default : System.Web.UI.Page\n    {\n        protected void Button1_Click(object sender, EventArgs e)\n        {\n", text);
		}

		/// <summary>
		/// Move to Code-behind on a page's &lt;script runat="server"&gt; moves the script's members into the code-behind class
		/// (found in the parsed tree of the project's code-behind file) and takes the script out of the page.
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_MovesTheScriptsMembersIntoTheCodeBehindClass()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" CodeFile=\"Default.aspx.cs\" Inherits=\"Default\" %>\n<script runat=\"server\">\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n",
				"Default.aspx.cs", "using System;\n\npublic partial class Default : System.Web.UI.Page\n{\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:3:10", "Move to Code-behind");

			Assert.Contains("public partial class Default : System.Web.UI.Page\n{\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n", TextOf(output, "Default.aspx.cs"));
			Assert.Contains("Inherits=\"Default\" %>\n<html>\n", TextOf(output, "Default.aspx"));
		}

		/// <summary>
		/// Move to Code-behind on a page with no code-behind file creates it, with a class named for the page that holds the
		/// script's members, and names it in the page's directive: the page's script members stay in the page's tree (its
		/// page class, built for resolving, lists them), so the script is still found at the caret when the command runs.
		/// </summary>
		[Fact]
		public void MoveToCodeBehind_CreatesTheCodeBehindOfAPageWithNone()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" Inherits=\"Default\" %>\n<script runat=\"server\">\n    void Greet()\n    {\n        Title = \"Hi\";\n    }\n</script>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n</form>\n</body>\n</html>\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:3:10", "Move to Code-behind");

			Assert.Contains("namespace A\n{\n    public partial class Default : System.Web.UI.Page\n    {\n\n        void Greet()\n        {\n            Title = \"Hi\";\n        }\n", TextOf(output, "Default.aspx.cs"));
			Assert.Contains("<%@ Page Language=\"C#\" Inherits=\"A.Default\" CodeFile=\"Default.aspx.cs\" %>\n<html>\n", TextOf(output, "Default.aspx"));
		}

		/// <summary>
		/// Convert CSS Class to Skin on a page's rule finds the server controls of the project's pages that use the class and
		/// the entries of its skin file (each read from its parsed tree): the skin gets a control of the class's style, its
		/// SkinID numbered after the skin's own, the control takes that SkinID in place of its CssClass, and the page's
		/// directive the skin's theme, a space after its last attribute (the format of the page spaces a directive's
		/// attributes as a tag's); a page no view has open gets its SkinID and its theme through file changes.
		/// </summary>
		[Fact]
		public void ConvertCssClassToSkin_WritesTheClassStyleInTheSkinFile()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<style type=\"text/css\">\n.big { color: Red; }\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" CssClass=\"big\" Text=\"L\"></asp:Label>\n</form>\n</body>\n</html>\n",
				"App_Themes/Blue/Site.skin", "<asp:Button runat=\"server\" SkinID=\"Skin1\" ForeColor=\"Blue\" />\n",
				"Other.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n<asp:Label ID=\"Label2\" runat=\"server\" CssClass=\"big\" />\n</body>\n</html>\n");

			string output = Run(solution, "SmartTagExecute", "A/Default.aspx:5:3", "Convert CSS Class to Skin");

			Assert.Contains("<asp:Button runat=\"server\" SkinID=\"Skin1\" ForeColor=\"Blue\" />\n<asp:Label SkinID=\"Skin2\" runat=\"server\" ForeColor=\"Red\"></asp:Label>", TextOf(output, Path.Combine("App_Themes", "Blue", "Site.skin")));
			Assert.Contains("<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n", TextOf(output, "Default.aspx"));
			Assert.Contains("\n<asp:Label ID=\"Label1\" runat=\"server\" SkinID=\"Skin2\" Text=\"L\"></asp:Label>\n", TextOf(output, "Default.aspx"));
			Assert.Contains("<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n<body>\n<asp:Label ID=\"Label2\" runat=\"server\" SkinID=\"Skin2\" />\n", TextOf(output, "Other.aspx"));
		}

		/// <summary>
		/// Extract ContentPlaceHolder (and create master page) writes the master page's code-behind with its usings on
		/// consecutive lines and one blank line after the last (the C# layout's blank line followed each).
		/// </summary>
		[Fact]
		public void ExtractContentPlaceHolderAndCreateMasterPage_WritesTheCodeBehindsUsingsOnConsecutiveLines()
		{
			string solution = WriteSystemWebSolution("Default.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n  <div>Text</div>\n</body>\n</html>\n");

			Run(solution, "SmartTagExecute", "A/Default.aspx:4:3-4:18", "Extract ContentPlaceHolder (and create master page)");

			Assert.Contains("using System;\nusing System.Data;\nusing System.Configuration;\nusing System.Web;\nusing System.Web.Security;\nusing System.Web.UI;\nusing System.Web.UI.WebControls;\nusing System.Web.UI.WebControls.WebParts;\nusing System.Web.UI.HtmlControls;\n\npublic partial class NewMasterPageFile0 : System.Web.UI.MasterPage\n",
				File.ReadAllText(Path.Combine(_Home, "A", "NewMasterPageFile0.master.cs")).Replace("\r\n", "\n"));
		}
	}
}
