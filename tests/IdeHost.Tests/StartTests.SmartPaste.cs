using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Editor actions on keys: Intelligent Paste (131) with Extract Method's (162) suggestion, Navigate's statements (011).</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Lines cut from a method (Ctrl+X) and pasted on a new line below it (End, Enter, then SmartPaste's key) become a
		/// method that the cut place calls. The core's clipboard window hears of the cut: the stand-in serves user32's
		/// clipboard format listener and posts it WM_CLIPBOARDUPDATE (its window is made with a caption Mono takes; the
		/// stand-in's DTE answers the debugger's mode the clipboard's read asks). Extract Method waits after a cut (it
		/// waited after a copy, which its suggestion refuses), finds the member the cut came from where the anchor stands
		/// between its statements, and measures the cut text through the core's string service, now registered with the
		/// parser; the shortcut engine asks once whether the paste is available, as the suggestion is taken by that check.
		/// A local declared above the cut and used in it becomes the new method's parameter: the member's text reparsed on
		/// its own reads as a local function, whose body is a code block to the reference search (it found no scope).
		/// </summary>
		[Fact]
		public void SmartPaste_ExtractsTheCutLinesIntoAMethodWherePasted()
		{
			string text = PressInFile("class Order\n{\n    void Print(int qty)\n    {\n        int basePrice = qty * 10;\n        System.Console.WriteLine(basePrice);\n        System.Console.WriteLine(\"done\");\n    }\n}",
				"6:1-8:1", "Ctrl+X, End, Enter, Ctrl+Shift+V", new[] { "SmartPaste", "", "86", "True" });

			Assert.Contains("        int basePrice = qty * 10;\n        PrintExtracted(basePrice);\n    }\n", text);
			Assert.Contains("    private static void PrintExtracted(int basePrice)\n    {\n        System.Console.WriteLine(basePrice);\n        System.Console.WriteLine(\"done\");\n    }\n}", text);
		}
	}
}
