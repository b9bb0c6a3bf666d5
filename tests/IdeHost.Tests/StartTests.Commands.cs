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
		public void RunsARefactoringByNameAtTheCaret_AndChangesTheFile()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Temp.cs");
			File.WriteAllText(file, "class C\n{\n  int F(int a)\n  {\n    int x = a + 2;\n    return x * 3;\n  }\n}");

			// 132's command takes the refactoring's name as its argument; 162's Inline Temp runs at the local's declaration.
			string output = Run(file, "SmartTagExecute", "5:9", "Inline Temp");

			Assert.Contains("Ran CodeRush.SmartTagExecute.", output);
			Assert.Contains("Text of " + file + ":\nclass C\n{\n  int F(int a)\n  {\n    return (a + 2) * 3;\n  }\n}", output.Replace("\r\n", "\n"));
		}

		[Fact]
		public void ACodeProviderInsertsThroughTheExpansionEngine_AndItsCaretCommandIsExpanded()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Branch.cs");
			File.WriteAllText(file, "class C\n{\n  void F(bool b)\n  {\n    if (b)\n    {\n      F(b);\n    }\n  }\n}");

			// 003's Add Else deletes the if and inserts it again with an else through 137's engine; 106's «Caret» places the caret.
			string output = Run(file, "SmartTagExecute", "5:6", "Add Else Statement");

			// The C# language service lays the inserted code out with the editor's tab settings (indents of 4 spaces); the
			// caret's empty line keeps the block's indent.
			Assert.Contains("Text of " + file + ":\nclass C\n{\n  void F(bool b)\n  {\n        if (b)\n        {\n            F(b);\n        }\n        else\n        {\n            \n        }\n  }\n}", output.Replace("\r\n", "\n"));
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
