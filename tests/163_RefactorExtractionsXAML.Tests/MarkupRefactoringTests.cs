using DevExpress.CodeRush.Core;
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
			Editor.Start(() => new BradaLor.HtmlLanguagePlugin(), () => new Refactor_AddRanAt.AddRunAtPlugIn(), () => new Refactor_ExtractMVCTemplates.Refactor_ExtractPartialViewPlugin());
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
	}
}
