using System.Collections.Generic;
using CR_SpellChecker;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class SpellCheckerTests
	{
		const string Code =
			"class Cart {\n" +
			"  // Adds the totl of the items to the sum\n" +
			"  int Add(int sum) { return sum; }\n" +
			"}\n";

		// The spell checker plug-in, made as the loader makes it and turned on, checks the comments of a file open in the
		// editor in its background worker against the dictionaries of its options (the standard word list shipped beside it):
		// the misspelt word of the comment is marked at its place with suggestions, the known words of it are not.
		[Fact]
		public void SpellCheckerPlugIn_MarksTheMisspeltWordOfAComment() {
			ViewOutlineTests.StartEditor();
			RefactoringTests.EditorDocument document = RefactoringTests.Editor.Open("Spelling.cs", Code);
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(Code);
			file.Name = document.Path;
			// as a project's loader marks a file of it that is compiled
			file.LoadBuildAction = SourceFileBuildAction.Compile;
			// turned on as its options page's quick setting does: the stored options loaded, Enabled set, saved; reset to their
			// defaults first (the standard word list beside the plug-in), as the stored list may name another build's folder
			SpellCheckerOptions options = SpellCheckerOptions.LoadFrom(OptSpellChecker.Storage);
			options.ResetToDefaults();
			options.Enabled = true;
			options.Save(OptSpellChecker.Storage);
			using (SpellCheckerPlugIn plugIn = new SpellCheckerPlugIn()) {
				try {
					List<ErrorMarker> marked = new List<ErrorMarker>();
					plugIn.Check(file);
					for (int wait = 0; wait < 100 && marked.Count == 0; wait++) {
						System.Threading.Thread.Sleep(100);
						plugIn.VisitMarkers((AllMarkerVisitor)(marker => { if (marker.Range.Start.Line == 2) marked.Add(marker); }));
					}
					ErrorMarker misspelt = Assert.Single(marked);
					Assert.Equal("totl", misspelt.Text);
					Assert.Equal(new SourceRange(2, 15, 2, 19), misspelt.Range);
					Assert.Contains("total", misspelt.Suggestions);
				}
				finally {
					plugIn.FinalizePlugIn();
					CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
				}
			}
		}
	}
}
