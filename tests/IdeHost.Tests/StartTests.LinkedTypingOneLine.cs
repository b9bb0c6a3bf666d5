using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// A name typed into a link whose other link stands before it on the same line: each character sent to that
		/// link shifts the line, and the caret follows it, so the name is typed whole into the link it started in.
		/// </summary>
		[Fact]
		public void TypingIntoALinkAfterAnotherOnItsLine_KeepsTheCaretInTheLink()
		{
			string folder = Path.Combine(_Home, "W");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "W.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Content Include=\"Site.css\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(folder, "Site.css"), ".box, .box:hover { color: red; }\n");
			string solution = Path.Combine(_Home, "Web.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"W\", \"W\\W.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string file = Path.Combine(_Home, "Counter.cs");
			File.WriteAllText(file, "class Counter\n{\n  int Add()\n  {\n    int count = 1;\n    return count + count;\n  }\n}");

			Assert.Contains("\n.wide, .wide:hover { color: red; }\n", Run(solution, "SmartTagExecute", "W/Site.css:1:9", "Rename Style (in project files),Universal", "wide"));
			Assert.Contains("\n    return total + total;\n", Run(file, "SmartTagExecute", "6:21", "Rename", "total").Replace("\r\n", "\n"));
		}
	}
}
