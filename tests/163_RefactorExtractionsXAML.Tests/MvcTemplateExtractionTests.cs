using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_ASPNET.Tests
{
	/// <summary>The MVC template extractions, through their providers as the core asks them, on a view open in the editor.</summary>
	public class MvcTemplateExtractionTests
	{
		static RefactoringAvailability AvailabilityAfterSelecting(ContentProvider provider, EditorDocument document, int startLine, int startColumn, int endLine, int endColumn)
		{
			document.Select(startLine, startColumn, endLine, endColumn);
			CodeRush.SmartTags.UpdateContext();
			// The view belongs to an MVC web project (the editor's files are in none).
			ProjectElement project = new ProjectElement("Web");
			project.SetProjectTypeGuids("{E3E379DF-F4C6-4180-9B81-6769533ABE47}");
			((SourceFile)CodeRush.Source.ActiveFileNode).SetProject(project);
			return provider.GetAvailability();
		}

		[Fact]
		public void ExtractPartialView_IsOfferedOnWholeTags_NotOnASelectionThatSplitsOne()
		{
			// The core starts once for all tests: each class names every plug-in they need.
			Editor.Start(() => new BradaLor.HtmlLanguagePlugin(), () => new Refactor_AddRanAt.AddRunAtPlugIn(), () => new Refactor_ExtractMVCTemplates.Refactor_ExtractPartialViewPlugin(), () => new Refactor_ConvertToPixels.ConvertLengthPlugIn(), () => new Refactor_ConvertToSkin.ConvertToSkinPlugIn());
			ContentProvider provider = (ContentProvider)CodeRush.Refactoring.Get("Extract Partial View");
			EditorDocument document = Editor.Open("Index.cshtml",
				"<div id=\"menu\">\n  <p>one</p>\n  <p>two</p>\n</div>\n", "HTML");

			// From inside the first paragraph's text to the end of the second: the first is split.
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAfterSelecting(provider, document, 2, 7, 3, 13));
			// Both paragraphs whole.
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAfterSelecting(provider, document, 2, 3, 3, 13));
		}
	}
}
