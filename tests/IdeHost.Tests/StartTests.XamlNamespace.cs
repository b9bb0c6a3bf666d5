using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's XAML namespace declaration from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare XAML Namespace Reference on a tag whose prefix no xmlns declares writes the prefix's declaration, for the
		/// project's namespace that holds the tag's class, after the root's last xmlns declaration, lined up with it; on an
		/// unprefixed tag it also gives the tag the declared prefix.
		/// </summary>
		[Fact]
		public void DeclareXamlNamespaceReference_DeclaresThePrefixOnTheRoot()
		{
			string folder = Path.Combine(_Home, "App");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "App.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Compile Include=\"Gauge.cs\" />\n    <Content Include=\"MainWindow.xaml\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Gauge.cs"), "namespace App.Controls\n{\n  public class Gauge\n  {\n  }\n}\n");
			File.WriteAllText(Path.Combine(folder, "MainWindow.xaml"), "<Window x:Class=\"App.MainWindow\"\n        xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n  <p:Gauge />\n</Window>\n");
			string solution = Path.Combine(_Home, "App.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "App/MainWindow.xaml:4:5", "Declare XAML Namespace Reference").Replace("\r\n", "\n");

			Assert.Contains("\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"\n        xmlns:p=\"clr-namespace:App.Controls\">\n  <p:Gauge />\n", output);

			// An unprefixed tag takes a prefix named for the namespace, declared above it.
			File.WriteAllText(Path.Combine(folder, "MainWindow.xaml"), "<Window x:Class=\"App.MainWindow\"\n        xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n  <Gauge />\n</Window>\n");
			output = Run(solution, "SmartTagExecute", "App/MainWindow.xaml:4:4", "Declare XAML Namespace Reference").Replace("\r\n", "\n");
			Assert.Contains("\n        xmlns:controls=\"clr-namespace:App.Controls\">\n  <controls:Gauge />\n", output);
		}

		/// <summary>
		/// Extract ContentPlaceHolder (and create master page) on a page with no master takes the selected tag (not the tags
		/// around it) into a content block of the page, and writes a master page that holds its place holder there.
		/// </summary>
		[Fact]
		public void ExtractContentPlaceHolderAndCreateMasterPage_MovesTheSelectedTagIntoAContentBlock()
		{
			string folder = Path.Combine(_Home, "Web");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Web.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Default.aspx\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n  <div>Text</div>\n</body>\n</html>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web\\Web.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "Web/Default.aspx:4:3-4:18", "Extract ContentPlaceHolder (and create master page)").Replace("\r\n", "\n");

			Assert.Contains("<%@ Page Language=\"C#\" MasterPageFile=\"NewMasterPageFile0.master\" %>\n<asp:Content ContentPlaceHolderID=\"NewContentPlaceHolderId\" runat=\"server\">\n<div>Text</div>\n</asp:Content>", output);
			Assert.Contains("<body>\n  <asp:ContentPlaceHolder id=\"NewContentPlaceHolderId\" runat=\"server\"></asp:ContentPlaceHolder>\n</body>", File.ReadAllText(Path.Combine(folder, "NewMasterPageFile0.master")).Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Extract ContentPlaceHolder in a content page (its asp:Content block) puts a place holder where the selected tag
		/// stood and writes a new content page, of the first page as master, whose directive inherits its code-behind class.
		/// </summary>
		[Fact]
		public void ExtractContentPlaceHolder_InAContentPage_WritesANewContentPageOfIt()
		{
			string folder = Path.Combine(_Home, "Web");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Web.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Site.master\" />\n    <Content Include=\"Default.aspx\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Site.master"), "<%@ Master Language=\"C#\" %>\n<html>\n<body>\n  <asp:ContentPlaceHolder id=\"Main\" runat=\"server\"></asp:ContentPlaceHolder>\n</body>\n</html>\n");
			File.WriteAllText(Path.Combine(folder, "Default.aspx"), "<%@ Page Language=\"C#\" MasterPageFile=\"Site.master\" %>\n<asp:Content ContentPlaceHolderID=\"Main\" runat=\"server\">\n  <div>Text</div>\n</asp:Content>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web\\Web.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "Web/Default.aspx:3:3-3:18", "Extract ContentPlaceHolder").Replace("\r\n", "\n");

			Assert.Contains("runat=\"server\">\n  <asp:ContentPlaceHolder id=\"NewContentPlaceHolderId\" runat=\"server\"></asp:ContentPlaceHolder>\n</asp:Content>", output);
			Assert.Contains("<%@ Page MasterPageFile=\"Default.aspx\" CodeFile=\"NewCodeFile0.aspx.cs\" Language=\"C#\" Inherits=\"NewCodeFile0\" %>\n<asp:Content ContentPlaceHolderID=\"NewContentPlaceHolderId\" runat=\"server\">\n<div>Text</div>\n</asp:Content>", File.ReadAllText(Path.Combine(folder, "NewCodeFile0.aspx")).Replace("\r\n", "\n"));
			Assert.Contains("public partial class NewCodeFile0 : System.Web.UI.Page", File.ReadAllText(Path.Combine(folder, "NewCodeFile0.aspx.cs")));
		}
	}
}
