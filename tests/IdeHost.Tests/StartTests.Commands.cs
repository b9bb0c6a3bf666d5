using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>A command run from the start, at a caret in an open file, through the package's command target.</summary>
	public partial class StartTests
	{
		[Fact]
		public void RunsAPlugInsCommandAtTheCaret_ThroughThePackage()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			string text = "namespace Shapes {\n\tpublic class Point {\n\t\tint x;\n\t}\n}";
			File.WriteAllText(file, text);

			string output = Run(file, "ShowMessageLog", "3:3");

			// 120 registers its action with the IDE; the package hands the IDE's command to the core.
			Assert.Contains("Ran CodeRush.ShowMessageLog.", output);
			Assert.Contains("Text of " + file + ":\n" + text, output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void AnUnknownCommand_IsReportedAndLeavesTheFile()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			string output = Run(file, "NoSuchCommand");

			Assert.Contains("No command named NoSuchCommand.", output);
			Assert.Contains("class Point { }", output);
		}
	}
}
