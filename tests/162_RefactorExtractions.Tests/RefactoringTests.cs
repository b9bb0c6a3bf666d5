using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The refactorings of Refactor_All, through their providers as the core asks them, on C# open in the editor.</summary>
	public class RefactoringTests
	{
		[Fact]
		public void CreateMultivariableDeclaration_IsOfferedOnTwoSelectedDeclarationsOfOneType_AndJoinsThem()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new Refactor_CreateMultivariableDeclaration.CreateMultivariableDeclarationPlugIn());
			RefactoringProviderBase provider = CodeRush.Refactoring.Get("Create Multi-variable Declaration");
			EditorDocument document = Editor.Open("Fields.cs",
				"class C\n{\n  int a;\n  int b;\n  string s;\n}");

			document.Select(3, 3, 5, 12);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.NotAvailable, provider.GetAvailability());

			document.Select(3, 3, 4, 9);
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();

			// The declaration is generated with the first one's visibility, written out.
			Assert.Equal("class C { private int a, b; string s; }", document.Code);
		}
	}
}
