using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Menu items the plug-ins add to the IDE's command bars, picked from the start.</summary>
	public partial class StartTests
	{
		[Fact]
		public void TheHelpMenuHoldsAbout_AndPickingItRuns100sAboutAction()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			string output = Run(file, "Help|About...");

			// 100's action shows its About box (modal), which the run closes as the user would.
			Assert.Contains("Shown dialog About DevExpress.\nPicked Help|About....", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void PickingThePlugInManagersItem_OpensItsWindow()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");
			// Without a product module the product's menu hides; the user's option shows it.
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");

			string output = Run(file, "DevExpress|Tool Windows|Plug-in Manager");

			// 124's action opens the options dialog at its page.
			Assert.Contains("Shown dialog Options - Core\\Plug-in Manager.\nPicked DevExpress|Tool Windows|Plug-in Manager.", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void AMenuPathThatLeadsToNoItem_IsReportedAsNoCommand()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			string output = Run(file, "Help|No Such Item");

			Assert.Contains("No command named Help|No Such Item.", output);
		}

		[Fact]
		public void ConvertLengthToPoints_InACssFile_WritesTheProvidersPoints()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "r.css");
			File.WriteAllText(file, "body {\n    color: red;\n    margin: 12px;\n}\n");

			// 163's provider generates the new literal with the CSS language's generator (044's markup one).
			string output = Run(file, "SmartTagExecute", "3:14", "Convert Length to Points");

			// 12px is 9pt.
			Assert.Contains("    color: red;\n    margin: 9pt;\n}", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void ConvertColorToHex_InAStyleAttribute_WritesTheHexValue()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "r.html");
			File.WriteAllText(file, "<html>\n<body>\n    <div id=\"a\" style=\"color: red; margin: 12px\">\n        <p>Hello</p>\n    </div>\n</body>\n</html>\n");

			// The style attribute's declarations stand below it in the HTML parser's tree.
			string output = Run(file, "SmartTagExecute", "3:32", "Convert Color to HEX");

			Assert.Contains("<div id=\"a\" style=\"color: #FF0000; margin: 12px\">", output);
		}
	}
}
