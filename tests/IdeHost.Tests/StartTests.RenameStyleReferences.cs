using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// Rename Style links every class attribute of a page that links the style sheet, and the sheet's selectors of
		/// the class, a tag's (div.box) too: a page's symbols held none of its class attributes (the symbol builder
		/// looked for them among the page's elements), the project's copy of the page lost the sheets it links, a class
		/// among others in an attribute was linked one character short, and a tag with a class had no class name.
		/// The other file's links take the name when the link is left, which a run doesn't: the caret that each typed
		/// character moved was reported before the typed file's link took the character, so the link was left at the
		/// second character and the other file took the first alone.
		/// </summary>
		[Fact]
		public void RenameStyle_InAWebProject_LinksThePagesClassAttributesAndTheSheetsTagAndClassSelector()
		{
			string solution = WriteStyledWebSolution();
			File.WriteAllText(Path.Combine(_Home, "W", "Site.css"), ".box\n{\n\tcolor: red;\n}\ndiv.box\n{\n\tmargin: 0;\n}\n");
			File.WriteAllText(Path.Combine(_Home, "W", "Default.html"), "<html>\n<head><link href=\"Site.css\" rel=\"stylesheet\" type=\"text/css\" /></head>\n<body>\n<div class=\"box\">A</div>\n<p class=\"big box\">B</p>\n</body>\n</html>\n");

			string page = Run(solution, "SmartTagExecute", "W/Default.html:4:14", "Rename Style (in project files),Universal", "wide").Replace("\r\n", "\n");
			string sheet = Run(solution, "SmartTagExecute", "W/Site.css:5:6", "Rename Style (in project files),Universal", "wide").Replace("\r\n", "\n");

			Assert.Contains("\n<div class=\"wide\">A</div>\n<p class=\"big wide\">B</p>\n", page);
			Assert.Contains("\n.wide\n{\n\tcolor: red;\n}\ndiv.wide\n{\n", sheet);
			Assert.DoesNotContain("Text of " + Path.Combine(_Home, "W", "Site.css"), page);
			Assert.DoesNotContain("Text of " + Path.Combine(_Home, "W", "Default.html"), sheet);
		}

		/// <summary>Rename Style in a page with a style block renames the class in the block's selectors and in the page's class attributes.</summary>
		[Fact]
		public void RenameStyle_InAPageWithAStyleBlock_RenamesItsSelectorsAndClassAttributes()
		{
			string page = RunOnFile("P.html", "<html>\n<head>\n<style>\n.box { color: red; }\ndiv.box { margin: 0; }\n</style>\n</head>\n<body>\n<div class=\"box\">A</div>\n<p class=\"big box\">B</p>\n</body>\n</html>\n",
				"SmartTagExecute", "9:14", "Rename Style (in project files),Universal", "wide");

			Assert.Contains("<style>\n.wide { color: red; }\ndiv.wide { margin: 0; }\n</style>\n</head>\n<body>\n<div class=\"wide\">A</div>\n<p class=\"big wide\">B</p>\n", page);
		}
	}
}
