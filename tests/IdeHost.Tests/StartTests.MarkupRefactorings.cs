using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>163's markup refactorings from the start, on a page of their own.</summary>
	public partial class StartTests
	{
		/// <summary>Runs Smart Tag Execute on an HTML file of the text at the caret; gives the file's text after the run.</summary>
		string RunOnHtml(string text, string caret, params string[] arguments)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "page.html");
			File.WriteAllText(file, text);
			string[] command = new string[arguments.Length + 3];
			command[0] = file;
			command[1] = "SmartTagExecute";
			command[2] = caret;
			arguments.CopyTo(command, 3);
			string output = Run(command).Replace("\r\n", "\n");
			return output.Substring(output.IndexOf("Text of " + file));
		}

		/// <summary>
		/// Break Attributes puts each attribute after the first on a line of its own, under the first: the markup generator
		/// wrote the new start tag with an end tag too many, and dropped the white space that starts a line.
		/// </summary>
		[Fact]
		public void BreakAttributes_PutsTheAttributesUnderTheFirst_AndKeepsOneEndTag()
		{
			string text = RunOnHtml("<html>\n<body>\n<div id=\"a\" class=\"b\" title=\"c\">Text</div>\n</body>\n</html>\n", "3:6", "Break Attributes");

			Assert.Contains("\n<div id=\"a\"\n     class=\"b\"\n     title=\"c\">Text</div>\n</body>", text);
		}

		/// <summary>
		/// Add End Tag closes an element that the next end tag closes: the HTML parser's range of such an element ran past
		/// its text (HtmlAgilityPack counts the end tag it adds), so the end tag after it lost its first characters.
		/// </summary>
		[Fact]
		public void AddEndTag_ClosesAnElementThatAnotherEndTagCloses()
		{
			string text = RunOnHtml("<html>\n<body>\n<p>one\n</body>\n</html>\n", "3:2", "Add End Tag");

			Assert.Contains("\n    <p>one</p>\n</body>\n</html>", text);
		}

		/// <summary>
		/// Surround with Tag in a lone file selects the new start tag's name for the user to type (the core's ranges of the
		/// change named no file for a file of no project, and the provider threw before it made the field).
		/// </summary>
		[Fact]
		public void SurroundWithTag_InALoneFile_TakesTheTypedName()
		{
			string text = RunOnHtml("<html>\n<body>\n    <p>one</p>\n</body>\n</html>\n", "3:6", "Surround with Tag", "section");

			Assert.Contains("\n    <section>\n        <p>one</p>", text);
		}

		/// <summary>
		/// Remove Attribute removes the attribute at the caret with the white space before it: the element model's walk of
		/// code siblings passed over markup elements, so the provider removed every attribute before it too.
		/// </summary>
		[Fact]
		public void RemoveAttribute_RemovesOnlyTheAttributeAtTheCaret()
		{
			string page = "<html>\n<body>\n    <div id=\"a\" class=\"b\" title=\"c\">Text</div>\n</body>\n</html>\n";

			Assert.Contains("\n    <div id=\"a\" title=\"c\">Text</div>\n", RunOnHtml(page, "3:18", "Remove Attribute"));
			Assert.Contains("\n    <div id=\"a\" class=\"b\">Text</div>\n", RunOnHtml(page, "3:28", "Remove Attribute"));
		}

		/// <summary>
		/// Reorder Attributes moves the attribute at the caret right with its picker's keys and writes the new order over
		/// the old: the attributes' range, which follows the edits, shrank to a point where the preview replaced their text.
		/// </summary>
		[Fact]
		public void ReorderAttributes_WritesTheNewOrderOverTheOld()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "page.html");
			File.WriteAllText(file, "<html>\n<body>\n    <div id=\"a\" class=\"b\" title=\"c\">Text</div>\n</body>\n</html>\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Reorder Attributes", "81", "True" }, new[] { "Target Picker Move Right", "", "39", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "3:11", "Ctrl+Shift+Q, Ctrl+Shift+Right, Enter").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\n<html>\n<body>\n    <div class=\"b\" id=\"a\" title=\"c\">Text</div>\n</body>", output);
		}
	}
}
