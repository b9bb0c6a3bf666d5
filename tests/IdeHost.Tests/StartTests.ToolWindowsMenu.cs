using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The plug-ins' tool windows, opened from the start through their items of the product's Tool Windows menu.</summary>
	public partial class StartTests
	{
		/// <summary>Picks the window's item of the product's Tool Windows menu (shown by the user's option); gives the output.</summary>
		string PickToolWindow(string title)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point\n{\n    int x;\n}\n");
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			return Run(file, "DevExpress|Tool Windows|" + title).Replace("\r\n", "\n");
		}

		[Fact]
		public void CodeIssuesItem_ShowsTheCodeIssuesWindow()
		{
			string output = PickToolWindow("Code Issues");

			// 019's window builds its code preview with the editor's font, read from the IDE's Text Editor category.
			Assert.Contains("Shown tool window Code Issues.\nPicked DevExpress|Tool Windows|Code Issues.", output);
			Assert.Contains("Tool window Code Issues holds CR_CodeIssuesWindow.CodeIssuesWindow.", _Log);
		}

		[Fact]
		public void DecompilerItem_ShowsTheDecompilerWindow()
		{
			string output = PickToolWindow("Decompiler");

			Assert.Contains("Shown tool window Decompiler.\nPicked DevExpress|Tool Windows|Decompiler.", output);
			Assert.Contains("Tool window Decompiler holds CR_DecompilerUI.DecompilerToolWindow.", _Log);
		}

		[Fact]
		public void CallStacksAndExceptionsItem_ShowsTheExceptionWindow()
		{
			string output = PickToolWindow("Call Stacks and Exceptions");

			Assert.Contains("Shown tool window Call Stacks and Exceptions.\nPicked DevExpress|Tool Windows|Call Stacks and Exceptions.", output);
			Assert.Contains("Tool window Call Stacks and Exceptions holds CR_DebuggerVisualizer.ExceptionWindow.", _Log);
		}

		[Fact]
		public void UnitTestBuilderItem_ShowsTheUnitTestBuilderWindow()
		{
			string output = PickToolWindow("Unit Test Builder");

			Assert.Contains("Shown tool window Unit Test Builder.\nPicked DevExpress|Tool Windows|Unit Test Builder.", output);
			Assert.Contains("Tool window Unit Test Builder holds CR_DebuggerVisualizer.UnitTestBuilderWindow.", _Log);
		}

		[Fact]
		public void DuplicateCodeItem_ShowsTheDuplicateCodeWindow()
		{
			string output = PickToolWindow("Duplicate Code");

			Assert.Contains("Shown tool window Duplicate Code.\nPicked DevExpress|Tool Windows|Duplicate Code.", output);
			Assert.Contains("Tool window Duplicate Code holds CR_DuplicateCodeUI.DuplicateCodeToolWindow.", _Log);
		}

		[Fact]
		public void GuideItem_ShowsTheUserGuideWindow()
		{
			string output = PickToolWindow("Guide");

			Assert.Contains("Shown tool window Guide.\nPicked DevExpress|Tool Windows|Guide.", output);
			Assert.Contains("Tool window Guide holds BriteLio.UserGuideWindow.", _Log);
		}

		[Fact]
		public void ReferencesItem_ShowsTheReferencesWindow()
		{
			string output = PickToolWindow("References");

			Assert.Contains("Shown tool window References.\nPicked DevExpress|Tool Windows|References.", output);
			Assert.Contains("Tool window References holds CR_References.ReferencesWindow.", _Log);
		}

		[Fact]
		public void MetricsItem_ShowsTheMetricsWindow()
		{
			string output = PickToolWindow("Metrics");

			// 162's window batches its popup panels' layout in its designer code, as the suite's panels allow.
			Assert.Contains("Shown tool window Metrics.\nPicked DevExpress|Tool Windows|Metrics.", output);
			Assert.Contains("Tool window Metrics holds Refactor_ComplexityMetrics.ComplexityMetricsWindow.", _Log);
		}
	}
}
