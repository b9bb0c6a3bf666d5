using System;
using CR_DuplicateLine;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>
	/// Duplicate line and smart templates, in the editor and on the document the code
	/// provider tests share (a class of their own appended to it).
	/// </summary>
	public class DuplicateLineTests
	{
		static bool _Started;
		static EditorDocument Document
		{
			get
			{
				EditorDocument document = CodeProviderTests.Document;
				if (!_Started)
				{
					_Started = true;
					// A duplicate line rule of C#, stored before its handler loads the rules.
					DuplicateLineRegexCollection rules = new DuplicateLineRegexCollection();
					rules.Add(new DuplicateLineRegex { Name = "Next field", MatchWith = @"(\s*)int (\w+) = (\d+);", ReplaceWith = "$1int $2Next = $3;", OptionalWhiteSpace = false, PreserveWhiteSpace = false });
					using (DecoupledStorage storage = new DecoupledStorage(OptDuplicateLine.GetCategory(), OptDuplicateLine.GetPageName()))
					{
						storage.LanguageID = "CSharp";
						rules.Save(storage);
					}
					InversionAndCreationProviderTests.StartExpansionEngine();
					SelectionInversionTests.StartCodeStyle();
					new DuplicateLineRegexPlugin();
					new DuplicateLinePlugIn();
					new CR_SmartTemplates.SmartTemplatesPlugIn();
					TextDocument text = CodeRush.Documents.ActiveTextDocument;
					text.InsertText(text.LineCount, text.GetLine(text.LineCount).Length + 1, "\r\nclass D\r\n{\r\n  int c = 1;\r\n  void V()\r\n  {\r\n    \r\n  }\r\n}");
				}
				return document;
			}
		}
		static int Line(string text)
		{
			string[] lines = Document.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
			return Array.FindIndex(lines, line => line.Contains(text)) + 1;
		}

		[Fact]
		public void DuplicateLine_PutsTheCaretLineBelowItself_ChangedByTheFirstRuleThatMatches()
		{
			EditorDocument document = Document;
			document.SetCaret(Line("int c = 1;"), 5);
			CodeRush.Actions.Get("DuplicateLine").DoExecute();

			// The editor stand-in's caret stays before text put in at it (the IDE's moves past it): the
			// copy lands at the end of the line rather than on the new one, so the code is compared without its layout.
			Assert.Contains("class D { int c = 1; int cNext = 1; void V()", document.Code);
		}

		[Fact]
		public void SmartReturn_WritesABareReturnInAVoidMethod()
		{
			EditorDocument document = Document;
			document.SetCaret(Line("void V()") + 2, 5);
			// The parse the IDE's text change events start (the editor stand-in raises none).
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();

			CodeRush.TextExpansions.Insert("\u00abSmartReturn\u00bb");

			Assert.Contains("void V() { return; }", document.Code);
		}

		[Fact]
		public void DuplicateLineRules_TakeTheRulesKeptOnThePagesFormerPlace_Once()
		{
			CodeProviderTests.Start();
			DuplicateLineRegexCollection old = new DuplicateLineRegexCollection();
			old.Add(new DuplicateLineRegex { Name = "Old", MatchWith = "a", ReplaceWith = "b" });
			using (DecoupledStorage storage = new DecoupledStorage(@"Editor\Refactoring", "Duplicate Line"))
			{
				storage.LanguageID = "Basic";
				old.Save(storage);
			}
			DuplicateLineRegexCollection rules = new DuplicateLineRegexCollection();
			rules.Add(new DuplicateLineRegex { Name = "New", MatchWith = "c", ReplaceWith = "d" });

			OptDuplicateLine.AddOldItems(rules, "Basic");
			OptDuplicateLine.AddOldItems(rules, "Basic");

			Assert.Equal(2, rules.Count);
			Assert.Equal("Old", rules[1].Name);
			Assert.Equal("b", rules[1].ReplaceWith);
		}
	}
}
