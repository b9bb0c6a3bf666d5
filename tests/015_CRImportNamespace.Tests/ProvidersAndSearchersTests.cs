using System;
using System.Linq;
using System.Reflection;
using CR_ClipboardHistory;
using CR_ConvertToInteger;
using DevExpress.CodeRush.StructuralParser;
using ObreRio;
using ObreRio.Searchers;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>The folder's other plug-ins, as the core asks and applies their providers, on C# open in the editor.</summary>
	public class ProvidersAndSearchersTests {
		static MivoVo.CoreTextCommandsPlugIn _TextCommands;

		/// <summary>The editor, with the core text commands that the providers' expansions hold.</summary>
		static void StartEditor() {
			ImportNamespaceTests.StartEditor();
			if (_TextCommands == null)
				_TextCommands = new MivoVo.CoreTextCommandsPlugIn();
		}

		[Fact]
		public void ConvertToInteger_IsOfferedOnAFloatAssignedToAnInteger_AndWritesTheCast() {
			StartEditor();
			using (ConvertToInteger plugIn = new ConvertToInteger()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = Editor.Open("Convert.cs", "class C\n{\n  int F(double d, int i)\n  {\n    int n = d;\n    int m = i;\n    return n;\n  }\n}");
					Editor.Activate(document);
					ContentProvider provider = CodeRush.CodeMod.Get("Convert to Integer");

					document.SetCaret(6, 14);
					CodeRush.SmartTags.UpdateContext();
					Assert.Equal(RefactoringAvailability.NotAvailable, provider.GetAvailability());

					document.SetCaret(5, 14);
					CodeRush.SmartTags.UpdateContext();
					Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
					SubMenuItem floor = provider.GetSubMenuItems().Single(item => item.Caption == "Math.Floor");
					provider.SetSelectedSubMenuItem(floor);
					provider.Execute();
					Assert.Equal("class C { int F(double d, int i) { int n = (int)Math.Floor(d); int m = i; return n; } }", document.Code);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void ConvertToInteger_OnASelectedValue_SelectsTheValueInsideTheCall() {
			StartEditor();
			using (ConvertToInteger plugIn = new ConvertToInteger()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = Editor.Open("ConvertSelected.cs", "class C\n{\n  int F(double d)\n  {\n    int n = d;\n    return n;\n  }\n}");
					Editor.Activate(document);
					ContentProvider provider = CodeRush.CodeMod.Get("Convert to Integer");
					document.Select(5, 13, 5, 14);
					CodeRush.SmartTags.UpdateContext();
					Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
					provider.SetSelectedSubMenuItem(provider.GetSubMenuItems().Single(item => item.Caption == "Math.Round"));
					provider.Execute();
					Assert.Equal("class C { int F(double d) { int n = (int)Math.Round(d); return n; } }", document.Code);
					Assert.Equal("d at 5,29", CodeRush.Selection.Text + " at " + CodeRush.Caret.Line + "," + CodeRush.Caret.Offset);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	
		/// <summary>Copies the text, and raises the core's clipboard change as its clipboard window does on the system's notice.</summary>
		static void Copy(string text) {
			System.Windows.Forms.Clipboard.SetText(text);
			using (ClipboardEntry entry = new ClipboardEntry()) {
				object args = Activator.CreateInstance(typeof(ClipboardChangedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { entry }, null);
				typeof(EventNexus).GetMethod("OnClipboardChanged", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { args });
			}
		}

		[Fact]
		public void ClipboardHistory_PutsEachCopyFirst_AndRestoresTheHistoryAfterARestart() {
			StartEditor();
			using (DecoupledStorage storage = OptClipboardHistory.Storage)
				storage.WriteBoolean("Settings", "PersistClipboardHistory", true);
			ClipboardHistoryPlugIn plugIn = new ClipboardHistoryPlugIn();
			plugIn.InitializePlugIn();
			ClipboardHistory.Entries = new ClipboardHistoryEntry[ClipboardHistory.LastIndex + 1];
			Copy("first");
			Copy("second");
			Copy("first");
			Assert.Equal(new[] { "first", "second", "" }, new[] { ClipboardHistory.GetText(0), ClipboardHistory.GetText(1), ClipboardHistory.GetText(2) });
			plugIn.FinalizePlugIn();
			plugIn.Dispose();

			ClipboardHistory.Entries = new ClipboardHistoryEntry[ClipboardHistory.LastIndex + 1];
			using (ClipboardHistoryPlugIn restarted = new ClipboardHistoryPlugIn()) {
				restarted.InitializePlugIn();
				Assert.Equal(new[] { "first", "second" }, new[] { ClipboardHistory.GetText(0), ClipboardHistory.GetText(1) });
				restarted.FinalizePlugIn();
			}
		}

		/// <summary>The ranges the searcher finds from the caret, as "line,column-line,column"; null where it is not offered.</summary>
		static string[] Search(string providerName, EditorDocument document, int line, int column) {
			Editor.Activate(document);
			document.SetCaret(line, column);
			CodeRush.SmartTags.UpdateContext();
			SearchProvider provider = (SearchProvider)CodeRush.Searchers.Get(providerName);
			if (!provider.Available())
				return null;
			SourceRange selection = provider.GetSelectionRange();
			return provider.SearchReferenceRanges().Cast<FileSourceRange>().Select(r => r.Range).Concat(new[] { selection })
				.Select(r => string.Format("{0},{1}-{2},{3}", r.Start.Line, r.Start.Offset, r.End.Line, r.End.Offset)).ToArray();
		}

		// 106's type parameter searcher, here beside the editor (106's own tests parse their code with
		// 149's ParsedProject, which replaces the core's services that the editor starts).
		[Fact]
		public void TypeParameterSearcher_IsOfferedOnAUseOfATypeParameter_AndFindsItsDeclaration() {
			StartEditor();
			using (TypeParameterPlugIn plugIn = new TypeParameterPlugIn()) {
				plugIn.InitializePlugIn();
				EditorDocument document = Editor.Open("TypeParameter.cs", "class Box<T>\n{\n  T item;\n  T Get() { return item; }\n}");
				Assert.Null(Search("Type Parameter References Searcher", document, 3, 5));
				// The declaration is found and the use at the caret selected. (The uses are not
				// compared: 044's reference search finds none for a type parameter here.)
				string[] found = Search("Type Parameter References Searcher", document, 4, 3);
				Assert.Equal("1,11-1,12", found.First());
				Assert.Equal("4,3-4,4", found.Last());
				plugIn.FinalizePlugIn();
			}
		}

		// 106's local searcher (its parameter tags of doc comments need XmlElement.XmlElementType, 044).
		[Fact]
		public void LocalSearcher_FromAUseOfAParameter_FindsItsDeclarationUsesAndTheExceptionsNamingIt() {
			StartEditor();
			using (LocalSearcherPlugIn plugIn = new LocalSearcherPlugIn()) {
				plugIn.InitializePlugIn();
				EditorDocument document = Editor.Open("Local.cs", "class C\n{\n  int F(int value)\n  {\n    if (value < 0) throw new System.ArgumentOutOfRangeException(\"value\");\n    return value;\n  }\n}");
				Assert.Null(Search("Local References Searcher", document, 3, 7));
				// The declaration, the uses, the exception's string naming the parameter, then the selection.
				Assert.Equal(new[] { "3,13-3,18", "5,9-5,14", "6,12-6,17", "5,66-5,71", "6,12-6,17" }, Search("Local References Searcher", document, 6, 13));
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void MemberMover_OffersTheRegionsOfTheType_AndMovesTheMemberToTheBottomOfTheOneChosen() {
			StartEditor();
			using (CR_MemberMover.MemberMoverPlugIn plugIn = new CR_MemberMover.MemberMoverPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = Editor.Open("Mover.cs", "class C\n{\n  #region Methods\n  void B() { }\n  #endregion\n\n  void A() { }\n}");
					Editor.Activate(document);
					document.SetCaret(7, 9);
					CodeRush.SmartTags.UpdateContext();
					System.Windows.Forms.MenuItem moveTo = CodeRush.Menus.GetMemberPopupMenuItems(CodeRush.Source.ActiveMember).Cast<System.Windows.Forms.MenuItem>().Single(item => item.Text == "Move To Region");
					System.Windows.Forms.MenuItem methods = moveTo.MenuItems.Cast<System.Windows.Forms.MenuItem>().Single(item => item.Text == "Methods");
					methods.PerformClick();
					Assert.Equal("class C { #region Methods void B() { } void A() { } #endregion }", document.Code);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void IdentifierAssist_SuggestsTheIdentifiersInScopeThatStartWithTheTypedText_WithWhereTheyStand() {
			StartEditor();
			using (CR_Intellassist.IntellassistPlugIn plugIn = new CR_Intellassist.IntellassistPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = Editor.Open("Assist.cs", "class C\n{\n  int count;\n  int total;\n  void F()\n  {\n    int cost = 0;\n    \n  }\n}");
					Editor.Activate(document);
					document.SetCaret(8, 5);
					CodeRush.SmartTags.UpdateContext();
					DevExpress.CodeRush.Extensions.IntellassistExtension extension = CodeRush.PlugInExtensions["Intellassist"].OfType<DevExpress.CodeRush.Extensions.IntellassistExtension>().Single(e => e.ExtensionName == "IntellassistCore");
					DevExpress.CodeRush.Extensions.GetIntellassistSuggestionsEventArgs ea = new DevExpress.CodeRush.Extensions.GetIntellassistSuggestionsEventArgs();
					ea.SetValues("co", "co", "", false, DevExpress.CodeRush.Extensions.CaretContext.Empty);
					extension.OnGetSuggestions(ea);
					string[] suggestions = Enumerable.Range(0, ea.StandardPriorityList.Count).Select(i => ea.StandardPriorityList[i].Text + " (" + ea.StandardPriorityList[i].Hint + ")").OrderBy(text => text).ToArray();
					Assert.Equal(new[] { "cost (C.F - cost)", "count (C - count)" }, suggestions);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	}
}
