using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_ASPNET.Tests
{
	/// <summary>The markup refactorings, through their providers as the core asks them, on a page open in the editor.</summary>
	public class MarkupRefactoringTests
	{
		[Fact]
		public void AddRunAt_IsOfferedOnATagWithoutIt_AndAddsTheAttributeAfterTheLast()
		{
			Editor.Start(() => new BradaLor.HtmlLanguagePlugin(), () => new Refactor_AddRanAt.AddRunAtPlugIn(), () => new Refactor_ExtractMVCTemplates.Refactor_ExtractPartialViewPlugin(), () => new Refactor_ConvertToPixels.ConvertLengthPlugIn(), () => new Refactor_ConvertToSkin.ConvertToSkinPlugIn());
			ContentProvider provider = CodeRush.CodeMod.Get("Add RunAt Attribute");
			EditorDocument document = Editor.Open("Default.aspx",
				"<html>\n<body>\n  <div id=\"menu\">x</div>\n  <p id=\"end\" runat=\"server\">y</p>\n</body>\n</html>", "HTML");

			document.SetCaret(4, 5);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.NotAvailable, provider.GetAvailability());

			document.SetCaret(3, 5);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("<html> <body> <div id=\"menu\" runat=\"server\">x</div> <p id=\"end\" runat=\"server\">y</p> </body> </html>", document.Code);
		}

		[Fact]
		public void ConvertLengthToPixels_RoundsTheConvertedValue()
		{
			Editor.Start(() => new BradaLor.HtmlLanguagePlugin(), () => new Refactor_AddRanAt.AddRunAtPlugIn(), () => new Refactor_ExtractMVCTemplates.Refactor_ExtractPartialViewPlugin(), () => new Refactor_ConvertToPixels.ConvertLengthPlugIn(), () => new Refactor_ConvertToSkin.ConvertToSkinPlugIn());
			RefactoringProviderBase provider = CodeRush.Refactoring.Get("Convert Length to Pixels");
			// 10pt is 13.33px
			EditorDocument document = Editor.Open("Site.css", "p { font-size: 10pt; }", "CSS");
			document.SetCaret(1, 17);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("p { font-size: 13px; }", document.Code);
		}

		[Fact]
		public void ConvertToSkin_NumbersTheNewSkinPastAnEntryWithoutANumber()
		{
			Editor.Start(() => new BradaLor.HtmlLanguagePlugin(), () => new Refactor_AddRanAt.AddRunAtPlugIn(), () => new Refactor_ExtractMVCTemplates.Refactor_ExtractPartialViewPlugin(), () => new Refactor_ConvertToPixels.ConvertLengthPlugIn(), () => new Refactor_ConvertToSkin.ConvertToSkinPlugIn());
			RefactoringProviderBase provider = CodeRush.Refactoring.Get("Convert CSS Class to Skin");
			// The theme (the skin's folder) skins one label by a SkinID without a number; a page's label takes the style's class.
			EditorDocument skin = Editor.Open("Site.skin", "<asp:Label runat=\"server\" SkinID=\"Skin\" ForeColor=\"blue\" />\n", "HTML");
			EditorDocument page = Editor.Open("Welcome.aspx", "<%@ Page Theme=\"tmp\" %>\n<html>\n<body>\n  <asp:Label ID=\"title\" runat=\"server\" CssClass=\"title\" />\n</body>\n</html>", "HTML");
			EditorDocument css = Editor.Open("Theme.css", ".title { color: red; }", "CSS");
			ProjectElement project = new ProjectElement("Web");
			foreach (EditorDocument document in new[] { skin, page, css })
				project.AddDiskFile(document.Path, false);
			((SourceFile)CodeRush.Source.ActiveFileNode).SetProject(project);
			css.SetCaret(1, 3);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			Assert.Equal("<asp:Label runat=\"server\" SkinID=\"Skin\" ForeColor=\"blue\" /> <asp:Label SkinID=\"Skin1\" runat=\"server\" ForeColor=\"red\"></asp:Label>", skin.Code);
			Assert.Equal("<%@ Page Theme=\"tmp\" %> <html> <body> <asp:Label ID=\"title\" runat=\"server\" SkinID=\"Skin1\" /> </body> </html>", page.Code);
			Assert.Equal("", css.Code);
		}
	}
}
