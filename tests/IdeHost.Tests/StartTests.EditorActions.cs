using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Editor actions run from their keys in a fresh home.</summary>
	public partial class StartTests
	{
		const string PriceMethod = "class Order\n{\n    int Total(int qty)\n    {\n        int basePrice = qty * 10;\n        return basePrice;\n    }\n}";

		/// <summary>Presses the keys in a file of the text, with the bindings given; returns the file's text after them.</summary>
		string PressInFile(string text, string caret, string keys, params string[][] bindings)
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Order.cs");
			File.WriteAllText(file, text);
			WriteShortcuts(bindings);
			string output = Run(file, "Keys", caret, keys).Replace("\r\n", "\n");
			return output.Substring(output.IndexOf("Text of " + file));
		}

		/// <summary>
		/// The first use of a feature shows the feature engine's hint before the action runs: placing it at the caret asked
		/// 089's view, which has no WPF editor here, for WPF's points (and 081's platform scan failed on 089's WPF types);
		/// building it, Mono's table layout refused a header spanning columns the table did not have. The feature engine
		/// answered nothing, so Embed Parentheses and Duplicate Line did nothing.
		/// </summary>
		[Fact]
		public void EmbedParenthesesAndDuplicateLine_RunFromTheirKeysOnFirstUse()
		{
			string text = PressInFile(PriceMethod, "5:25-5:33", "Ctrl+Shift+9, Ctrl+Shift+D", new[] { "EmbedParentheses", "", "57", "True" }, new[] { "DuplicateLine", "", "68", "True" });

			Assert.Contains("        int basePrice = (qty * 10);\n        int basePrice = (qty * 10);\n        return basePrice;", text);
		}

		/// <summary>Camel-case delete sets the selection's mode (the stand-in's view had no SetSelectionMode), then deletes the part right of the caret.</summary>
		[Fact]
		public void CamelCaseDeleteRight_DeletesThePartRightOfTheCaret()
		{
			string text = PressInFile(PriceMethod, "5:13", "Ctrl+Shift+Delete", new[] { "CamelCaseDeleteRight", "", "46", "True" });

			Assert.Contains("        int Price = qty * 10;\n        return basePrice;", text);
		}

		/// <summary>Add Line After goes to the line's end with the editor's Edit.LineEnd (the stand-in had no such command, so the line was split at the caret).</summary>
		[Fact]
		public void AddLineAfter_AddsALineBelowTheCaretsLine()
		{
			string text = PressInFile(PriceMethod, "5:9", "Ctrl+Shift+Enter", new[] { "AddLineAfter", "", "13", "True" });

			Assert.Contains("        int basePrice = qty * 10;\n        \n        return basePrice;", text);
		}

		/// <summary>
		/// Marker Collect's availability asks for a context no loaded plug-in registers, and the context resolver asks the
		/// user in a dialog (the key never returned); collecting then lists the buffer's markers (the stand-in had no
		/// EnumMarkers). The caret goes back to the dropped marker, where the typed star lands.
		/// </summary>
		[Fact]
		public void MarkerCollect_TakesTheCaretBackToTheDroppedMarker()
		{
			string text = PressInFile(PriceMethod + "\nclass Other\n{\n    void Print()\n    {\n    }\n}", "5:9", "Ctrl+Shift+Q, Ctrl+Shift+R, Ctrl+Shift+W, Shift+8",
				new[] { "MarkerDrop", "", "81", "True" }, new[] { "GoToNextMember", "", "82", "True" }, new[] { "MarkerCollect", "", "87", "True" });

			Assert.Contains("        *int basePrice = qty * 10;", text);
		}

		/// <summary>
		/// Step Into Member finds no member at a local's reference and says so in its feedback window, which 063 places and
		/// shows with user32's SetWindowPos (the stand-in served none: the run ended there); the next key types at the caret.
		/// </summary>
		[Fact]
		public void StepIntoMember_ShowsItsFeedbackAndTheKeysGoOn()
		{
			string text = PressInFile(PriceMethod, "6:17", "Ctrl+Shift+Q, Shift+8", new[] { "StepIntoMember", "", "81", "True" });

			Assert.Contains("        return b*asePrice;", text);
		}

		/// <summary>
		/// Scope Cycle Up is refused while System\Debug Mode answers ContextResult.No, the name its callers give Satisfied (a
		/// debug mode, a code block, an empty line); it stood for NotSatisfied, so the action was offered only while debugging.
		/// </summary>
		[Fact]
		public void ScopeCycleUp_WidensThePrivateMethodOutsideTheDebugger()
		{
			string text = PressInFile("class Order\n{\n    private void Total()\n    {\n    }\n}", "3:18", "Ctrl+Shift+Q", new[] { "ScopeCycleUp", "", "81", "True" });

			Assert.Contains("    protected void Total()", text);
		}

		/// <summary>
		/// Bookmark Remove takes the caret back to the bookmark, centring its line (the stand-in's view had no CenterLines:
		/// the bookmark stayed), and removes it: Bookmark Goto Next has none to go to, and the star lands where the caret is.
		/// </summary>
		[Fact]
		public void BookmarkRemove_LeavesNoBookmarkToGoTo()
		{
			string text = PressInFile(PriceMethod + "\nclass Other\n{\n    void Print()\n    {\n    }\n}", "5:9", "Ctrl+Shift+Q, Ctrl+Shift+E, Ctrl+Shift+R, Ctrl+Shift+E, Ctrl+Shift+W, Shift+8",
				new[] { "BookmarkToggle", "", "81", "True" }, new[] { "BookmarkRemove", "", "82", "True" }, new[] { "BookmarkGotoNext", "", "87", "True" }, new[] { "GoToNextMember", "", "69", "True" });

			Assert.Contains("        int basePrice = qty * 10;", text);
			Assert.Contains("    }\n*}\nclass Other", text);
		}

		/// <summary>Region Auto Create opens the IDE's undo context (DTE.UndoContext, which the stand-in lacked) around the region it writes.</summary>
		[Fact]
		public void RegionAutoCreate_PutsTheMethodInARegion()
		{
			string text = PressInFile(PriceMethod, "3:9", "Ctrl+Shift+Q", new[] { "RegionAutoCreate", "", "81", "True" });

			Assert.Contains("#region Total", text);
			Assert.Contains("#endregion", text);
		}

		/// <summary>
		/// A region made while Rename's links are active stays once the caret leaves them: leaving links whose text is
		/// unchanged rolls back to their undo marker only while the marker is the most recent undo unit (the first of
		/// 029's undo manager's units), not while the region's edits lie above it.
		/// </summary>
		[Fact]
		public void RegionAutoCreate_InRenameLinks_StaysWhenTheLinksAreLeft()
		{
			string text = PressInFile(PriceMethod, "6:16", "Ctrl+Shift+Q, Ctrl+Shift+R, End", new[] { "SmartTagExecute", "Rename", "81", "True" }, new[] { "RegionAutoCreate", "", "82", "True" });

			Assert.Contains("#region Total", text);
			Assert.Contains("        return basePrice;\n    }\n    \n    #endregion", text);
		}

		/// <summary>
		/// Reference Next links the references of the local at the caret as reference links, which the linked-identifier
		/// engine makes as identifier links (it makes identifier, text and type links only), and selects the next
		/// reference, which the typed star replaces.
		/// </summary>
		[Fact]
		public void ReferenceNext_SelectsTheNextReference()
		{
			string solution = WriteOneFileSolution("Order.cs", PriceMethod);
			WriteShortcuts(new[] { "ReferenceNext", "", "81", "True" });

			string text = TextOf(Run(solution, "Keys", "A/Order.cs:5:13", "Ctrl+Shift+Q, Shift+8"), "Order.cs");

			Assert.Contains("        int basePrice = qty * 10;\n        return *;", text);
		}

		/// <summary>
		/// Virtual Next on a virtual method's name, in a solution, selects the name of the method that overrides it, which
		/// the typed star replaces: the solution's word index holds the names that methods declare, so the search for
		/// overriding methods looks in the file that declares one.
		/// </summary>
		[Fact]
		public void VirtualNext_SelectsTheOverridingMethodsName()
		{
			string solution = WriteOneFileSolution("S.cs", "class Shape\n{\n    public virtual int Area()\n    {\n        return 0;\n    }\n}\nclass Square : Shape\n{\n    public override int Area()\n    {\n        return 4;\n    }\n}\n");
			WriteShortcuts(new[] { "VirtualNext", "", "81", "True" });

			string text = TextOf(Run(solution, "Keys", "A/S.cs:3:24", "Ctrl+Shift+Q, Shift+8"), "S.cs");

			Assert.Contains("    public virtual int Area()\n", text);
			Assert.Contains("    public override int *()\n", text);
		}
	}
}
