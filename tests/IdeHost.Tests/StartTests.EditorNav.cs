using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Editor actions from their keys that work with the IDE's clipboard.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Ctrl+C runs the editor's Edit.Copy, which puts the selected word on the clipboard; after Go To Next Member,
		/// Paste Replace Word selects the word at the caret with the editor's Edit.SelectCurrentWord (raised by its group
		/// and id) and puts the clipboard's text in its place (the stand-in served neither command, so nothing was copied
		/// and the word was not selected).
		/// </summary>
		[Fact]
		public void PasteReplaceWord_ReplacesTheWordWithTheCopiedText()
		{
			string text = PressInFile("class Order\n{\n    void Total()\n    {\n    }\n    void Print()\n    {\n    }\n}", "3:10-3:15", "Ctrl+C, Ctrl+Shift+R, Ctrl+Shift+Q",
				new[] { "GoToNextMember", "", "82", "True" }, new[] { "PasteReplaceWord", "", "81", "True" });

			Assert.Contains("    void Total()\n    {\n    }\n    void Total()\n", text);
		}
	}
}
