using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings that add attributes and style rules to a page, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add RunAt Attribute on a tag without attributes writes a space between the tag's name and runat="server" (the
		/// format of the tag left them joined).
		/// </summary>
		[Fact]
		public void AddRunAt_OnATagWithoutAttributes_WritesASpaceAfterTheName()
		{
			Assert.Contains("\n    <span runat=\"server\">y</span>\n",
				RunOnFile("a.html", "<html>\n<body>\n    <span>y</span>\n</body>\n</html>\n", "SmartTagExecute", "3:7", "Add RunAt Attribute"));
		}

		/// <summary>
		/// In a page with no &lt;head&gt;, Move Style Attributes to CSS and Extract Style write the new rule in a style block of a
		/// new head after the &lt;html&gt; tag: the first wrote the control's CssClass with no rule, the second wrote nothing.
		/// </summary>
		[Fact]
		public void StyleRules_InAPageWithoutAHead_GoInANewHead()
		{
			string page = "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" ForeColor=\"Red\" Text=\"L\"></asp:Label>\n<div style=\"color: red\">x</div>\n</form>\n</body>\n</html>\n";

			Assert.StartsWith("<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<style type=\"text/css\">\n.LabelStyle1\n{\n\tcolor: Red;\n}\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label CssClass=\"LabelStyle1\" ID=\"Label1\" runat=\"server\" Text=\"L\"></asp:Label>\n",
				RunOnFile("A.aspx", page, "SmartTagExecute", "5:3", "Move Style Attributes to CSS"));
			Assert.StartsWith("<%@ Page Language=\"C#\" %>\n<html>\n<head>\n    <style type=\"text/css\">\n        div.divStyle1\n        {\n            color: red;\n        }\n    </style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" ForeColor=\"Red\" Text=\"L\"></asp:Label>\n<div class=\"divStyle1\">x</div>\n",
				RunOnFile("B.aspx", page, "SmartTagExecute", "6:8", "Extract Style (class)"));
		}

		/// <summary>
		/// Split Style takes the moved properties' lines with them into the new rule (a line holding the indent stayed).
		/// </summary>
		[Fact]
		public void SplitStyle_TakesTheMovedPropertiesLines()
		{
			string text = RunOnFile("a.html", "<html>\n<head>\n<style type=\"text/css\">\np.a\n{\n\tcolor: red;\n\tmargin: 0;\n}\n</style>\n</head>\n<body>\n</body>\n</html>\n",
				"SmartTagExecute", "7:3", "Split Style");

			Assert.StartsWith("<html>\n<head>\n<style type=\"text/css\">\n    .newClass {\n        margin: 0;\n    }\np.a\n{\n\tcolor: red;\n}\n</style>\n", text);
		}

		/// <summary>
		/// Extract ContentPlaceHolder, and (and create master page), in a one-project web solution write the extracted markup
		/// in the new content page's Content tag on lines of their own (it stood joined to the tags).
		/// </summary>
		[Fact]
		public void ExtractContentPlaceHolder_WritesTheMarkupOnLinesOfItsOwn()
		{
			string folder = Path.Combine(_Home, "W");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "W.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Default.aspx\" />\n    <Content Include=\"Nested.master\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Page Language=\"C#\" Inherits=\"W.Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<p>one</p>\n<p>two</p>\n</form>\n</body>\n</html>\n");
			File.WriteAllText(Path.Combine(folder, "Nested.master"), "<%@ Master Language=\"C#\" MasterPageFile=\"~/Site.master\" %>\n<asp:Content ID=\"Content1\" ContentPlaceHolderID=\"Main\" runat=\"server\">\n<p>one</p>\n<p>two</p>\n</asp:Content>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"W\", \"W\\W.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string markup = "runat=\"server\">\n<p>one</p>\n<p>two</p>\n</asp:Content>";

			Assert.Contains(markup, Run(solution, "SmartTagExecute", "W/Default.aspx:5:1-6:11", "Extract ContentPlaceHolder (and create master page)").Replace("\r\n", "\n"));
			Run(solution, "SmartTagExecute", "W/Nested.master:3:1-4:11", "Extract ContentPlaceHolder");
			Assert.EndsWith(markup, File.ReadAllText(Path.Combine(folder, "NewCodeFile0.aspx")).Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Extract UserControl on nested elements selected from the first one's start writes them in the new .ascx with their
		/// indentation among them (each line lost its indentation).
		/// </summary>
		[Fact]
		public void ExtractUserControl_KeepsTheIndentationOfNestedElements()
		{
			string folder = Path.Combine(_Home, "W");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "W.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Default.aspx\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Page Language=\"C#\" Inherits=\"W.Default\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n    <div>\n        <p>\n            <span>a</span>\n        </p>\n    </div>\n</form>\n</body>\n</html>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"W\", \"W\\W.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			Run(solution, "SmartTagExecute", "W/Default.aspx:5:5-9:11", "Extract UserControl");

			Assert.EndsWith("%>\n<div>\n    <p>\n        <span>a</span>\n    </p>\n</div>", File.ReadAllText(Path.Combine(folder, "WebUserControl0.ascx")).Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Convert CSS Class to Skin on a page whose directive names another theme writes the skin's theme in its place (a
		/// second Theme attribute, which doesn't compile, was written after it).
		/// </summary>
		[Fact]
		public void ConvertCssClassToSkin_ReplacesAnotherTheme()
		{
			string solution = WriteSystemWebSolution(
				"Default.aspx", "<%@ Page Language=\"C#\" Theme=\"Red\" %>\n<html>\n<head>\n<style type=\"text/css\">\n.big { color: Red; }\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" CssClass=\"big\" Text=\"L\"></asp:Label>\n</form>\n</body>\n</html>\n",
				"App_Themes/Blue/Site.skin", "<asp:Button runat=\"server\" SkinID=\"Skin1\" ForeColor=\"Blue\" />\n");

			Assert.Contains("<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n", Run(solution, "SmartTagExecute", "A/Default.aspx:5:3", "Convert CSS Class to Skin").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Merge Styles on one rule with two selectors, the rule's range selected, writes their properties in a new rule above
		/// it (the selection's nodes were the rule's children, not the rule).
		/// </summary>
		[Fact]
		public void MergeStyles_OnOneRuleWithTwoSelectors_WritesTheNewRule()
		{
			Assert.StartsWith("<html>\n<head>\n<style type=\"text/css\">\n    .newClass {\n        color: red;\n    }\ndiv.a, p.b { color: red; }\nspan.c { margin: 0; }\n</style>\n",
				RunOnFile("a.html", "<html>\n<head>\n<style type=\"text/css\">\ndiv.a, p.b { color: red; }\nspan.c { margin: 0; }\n</style>\n</head>\n<body>\n</body>\n</html>\n",
					"SmartTagExecute", "4:1-4:27", "Merge Styles"));
		}
	}
}
