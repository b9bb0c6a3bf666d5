using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor.Core.Tests
{
	/// <summary>The condition refactorings of the core, through a refactoring provider as the core asks it, on C# open in the editor.</summary>
	public class ConditionRefactoringTests
	{
		static RefactoringProvider Provider(BaseRefactoring refactoring)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage());
			RefactoringProvider provider = new RefactoringProvider();
			new BaseRefactoringWrapper(provider, refactoring, true);
			return provider;
		}
		/// <summary>The provider's availability where the caret is, as the core asks when it shows its refactorings.</summary>
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void ReverseConditional_IsOfferedOnTheIfKeyword_AndSwapsTheBranchesUnderTheInvertedCondition()
		{
			RefactoringProvider provider = Provider(new ReverseConditionalRefactoring());
			EditorDocument document = Editor.Open("Sign.cs",
				"class C\n{\n  int Sign(int x)\n  {\n    if (x > 0)\n      return 1;\n    else\n      return -1;\n  }\n}");
			document.SetCaret(6, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { int Sign(int x) { if (x <= 0) return -1; else return 1; } }", document.Code);
		}
	}
}
