using Xunit;

namespace IdeHost.Tests
{
	/// <summary>More editor actions run from their keys in a fresh home.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Selection Strip Left Right, given the text to strip on each side, takes it from the start and the end of each
		/// selected line: the trailing text is looked for where it ends the line (its column was taken from the count of
		/// the line's closing white space alone, so the search threw), the empty line after the selection aside.
		/// </summary>
		[Fact]
		public void SelectionStripLeftRight_StripsTheTextFromBothEndsOfEachLine()
		{
			string text = PressInFile("class Order\n{\n    void Total(int qty)\n    {\n        /*Print(qty);*/\n        /*Print(qty);*/\n    }\n}", "5:1-7:1", "Ctrl+Shift+Q",
				new[] { "SelectionStripLeftRight", "/*,*/", "81", "True" });

			Assert.Contains("    {\n        Print(qty);\n        Print(qty);\n    }", text);
		}

		/// <summary>
		/// Auto Declare after a type's name in a method writes a local named for the type: it reads the word left and
		/// right of the caret with the document's edit points, stepping a word at a time (the stand-in's edit points had
		/// no CreateEditPoint, WordLeft, WordRight or line ends, so it found no word and was not available).
		/// </summary>
		[Fact]
		public void AutoDeclare_NamesALocalAfterItsType()
		{
			string text = PressInFile("class Order\n{\n    int Total(int qty)\n    {\n        Order\n        return qty;\n    }\n}", "5:14", "Ctrl+Shift+Q",
				new[] { "AutoDeclare", "", "81", "True" });

			Assert.Contains("        Order order\n        return qty;", text);
		}
	}
}
