using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's MVC and XAML refactorings from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Extract Partial View in a one-project MVC solution takes the selected markup of a Razor view (a page with no
		/// server-code tree, its Razor expression unparsed) into a new view whose model directive stands on a line of its
		/// own, and renders that view in its place.
		/// </summary>
		[Fact]
		public void ExtractPartialView_MovesTheMarkupIntoANewViewWithTheModelDirectiveOnItsOwnLine()
		{
			string views = Path.Combine(_Home, "Web", "Views", "Home");
			Directory.CreateDirectory(views);
			File.WriteAllText(Path.Combine(_Home, "Web", "Web.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <PropertyGroup>\n    <ProjectTypeGuids>{E3E379DF-F4C6-4180-9B81-6769533ABE47};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids>\n  </PropertyGroup>\n  <ItemGroup>\n    <Content Include=\"Views\\Home\\Index.cshtml\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(views, "Index.cshtml"), "@model Web.Person\n<div>\n  <span>@Model.Name</span>\n</div>\n");
			string solution = Path.Combine(_Home, "Mvc.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web\\Web.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "Web/Views/Home/Index.cshtml:3:1-4:1", "Extract Partial View").Replace("\r\n", "\n");

			Assert.Contains("\n@model Web.Person\n<div>\n  @Html.Partial(\"PartialView0\")\n</div>\n", output);
			Assert.Equal("@model Web.Person\n<span>@Model.Name</span>", File.ReadAllText(Path.Combine(views, "PartialView0.cshtml")).Replace("\r\n", "\n"));
		}
	}
}
