using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>Writes a one-project web solution: a style sheet with a .box rule and a page that links it and uses the class.</summary>
		string WriteStyledWebSolution()
		{
			string folder = Path.Combine(_Home, "W");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "W.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Site.css\" />\n    <Content Include=\"Default.html\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Site.css"), ".box\n{\n\tcolor: red;\n}\n");
			File.WriteAllText(Path.Combine(folder, "Default.html"), "<html>\n<head><link href=\"Site.css\" rel=\"stylesheet\" type=\"text/css\" /></head>\n<body>\n<div class=\"box\">A</div>\n</body>\n</html>\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"W\", \"W\\W.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// Rename Style is offered through the universal style searcher: at a class selector, whose name range
		/// leaves out the dot, and at a class attribute of a page that links the style sheet.
		/// </summary>
		[Fact]
		public void RenameStyle_IsOfferedAtTheSelectorAndAtALinkedPagesClass()
		{
			string solution = WriteStyledWebSolution();

			Assert.Contains("\n.wide\n{\n", Run(solution, "SmartTagExecute", "W/Site.css:1:3", "Rename Style (in project files),Universal", "wide"));
			Assert.Contains("\n<div class=\"wide\">A</div>\n", Run(solution, "SmartTagExecute", "W/Default.html:4:14", "Rename Style (in project files),Universal", "wide"));
		}
	}
}
