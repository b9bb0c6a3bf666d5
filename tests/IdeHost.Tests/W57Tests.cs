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
	}
}
