using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings from the start in XML files and ASP.NET pages.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Change Tag links an XML element's start and end tag names with Propagation.Off, a link that propagates: the
		/// name typed into the start tag goes to the end tag too.
		/// </summary>
		[Fact]
		public void ChangeTag_InXml_RenamesTheEndTagWithTheStartTag()
		{
			string text = RunOnFile("items.xml", "<?xml version=\"1.0\"?>\n<root>\n  <item>one</item>\n</root>\n", "SmartTagExecute", "3:5", "Change Tag", "entry");

			Assert.StartsWith("<?xml version=\"1.0\"?>\n<root>\n  <entry>one</entry>\n</root>\n", text);
		}

		/// <summary>
		/// An .aspx page's editor language is HTML, so the providers of ASP.NET pages are offered in it: Toggle ViewState
		/// on a server control adds EnableViewState.
		/// </summary>
		[Fact]
		public void ToggleViewState_InAnAspxPage_AddsEnableViewState()
		{
			string text = RunOnFile("Default.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n</form>\n</body>\n</html>\n",
				"SmartTagExecute", "4:3", "Toggle ViewState");

			Assert.Contains("\n<asp:TextBox EnableViewState=\"False\" ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n", text);
		}

		/// <summary>
		/// An HTML element with runat="server" is an HTML control, not a server control of a tag prefix: Move Style
		/// Attributes to CSS finds the page's &lt;head runat="server"&gt; and writes the new rule in it, and Toggle ViewState
		/// (all Controls) writes an HTML control's attribute in lower case.
		/// </summary>
		[Fact]
		public void HtmlElementsWithRunAt_AreHtmlControls()
		{
			string page = "<html>\n<head runat=\"server\">\n<title>T</title>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" ForeColor=\"Red\" Text=\"L\"></asp:Label>\n</form>\n</body>\n</html>\n";

			Assert.Contains("<title>T</title>\n<style type=\"text/css\">\n.LabelStyle1\n{\n\tcolor: Red;\n}\n</style>\n</head>", RunOnFile("Default.aspx", page, "SmartTagExecute", "7:20", "Move Style Attributes to CSS"));
			Assert.Contains("\n<form enableviewstate=\"false\" id=\"form1\" runat=\"server\">\n", RunOnFile("Default.aspx", page, "SmartTagExecute", "6:3", "Toggle ViewState (all Controls)"));
		}

		/// <summary>
		/// Extract UserControl in a one-project web solution writes the new control's code-behind with a Page_Load that the
		/// control wires by name: a UserControl has no Page_Load to override, so an override would not compile. The page's
		/// new Register directive stands on a line of its own (the format of the page breaks it from the &lt;html&gt; tag).
		/// </summary>
		[Fact]
		public void ExtractUserControl_WritesACodeBehindThatCompiles()
		{
			string folder = Path.Combine(_Home, "W");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "W.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Default.aspx\" />\n    <Compile Include=\"Default.aspx.cs\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Page Language=\"C#\" CodeBehind=\"Default.aspx.cs\" Inherits=\"W.Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:TextBox ID=\"TextBox1\" runat=\"server\"></asp:TextBox>\n</form>\n</body>\n</html>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx.cs"), "namespace W\n{\n    public partial class Default : System.Web.UI.Page\n    {\n    }\n}\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"W\", \"W\\W.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "W/Default.aspx:5:3", "Extract UserControl");

			Assert.Contains("<user:WebUserControl0 id=\"WebUserControl0\" runat=\"server\"></user:WebUserControl0>", output);
			Assert.Contains("%>\n<%@ Register TagPrefix=\"user\" TagName=\"WebUserControl0\" Src=\"~/WebUserControl0.ascx\" %>\n<html>\n", output.Replace("\r\n", "\n"));
			Assert.Contains("    protected void Page_Load(System.Object sender, EventArgs e)\n", File.ReadAllText(Path.Combine(folder, "WebUserControl0.ascx.cs")).Replace("\r\n", "\n"));
		}
	}
}
